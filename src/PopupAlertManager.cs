using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PopupAlertManager : MonoBehaviour
{
    [SerializeField] private TMP_Text AlertTextContainer;

    public void DisplayAlert(string message, float timeout = 2)
    {
        AlertTextContainer.text = message;
        // The whole alert object, not just this script, is destroyed after timeout seconds,
        // default 2.
        Destroy(gameObject, timeout);
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
