/*
 * A dialog that shows a message and two button labels by writing its texts and toggling
 * RootGameObject. Awake sets default OK and Cancel labels and hides it, DisplayMessage relabels
 * the buttons and then shows it, and Hide clears the message and hides it.
 */
using TMPro;
using UnityEngine;

public class MessageBox : MonoBehaviour
{
    public GameObject RootGameObject;
    public TMP_Text tmpro;
    public TMP_Text okbtntmpro;
    public TMP_Text cancelbtntmpro;

    public void Show(string text)
    {
        tmpro.text = text;
        RootGameObject.SetActive(true);
    }


    private void Awake()
    {
        tmpro.text = "";
        okbtntmpro.text = "OK";
        cancelbtntmpro.text = "Cancel";
        RootGameObject.SetActive(false);
    }

    public void Hide()
    {
        tmpro.text = "";
        RootGameObject.SetActive(false);
    }

    public void DisplayMessage(string message, string okButton, string cancelButton)
    {
        okbtntmpro.text = okButton;
        cancelbtntmpro.text = cancelButton;

        Show(message);
        RootGameObject.SetActive(true);
    }
}
