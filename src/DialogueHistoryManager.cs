using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialogue history panel: fades its root in and out and shows the history text.
/// </summary>
public class DialogueHistoryManager : MonoBehaviour
{
    [SerializeField] private GameObject HistoryRoot;
    [SerializeField] private CanvasGroup HistoryCanvasGroup;
    [SerializeField] private TMP_Text HistoryText;
    [SerializeField] private Button CloseButton;

    void Awake()
    {
        CloseButton.onClick.AddListener(FadeOut);
    }

    public void FadeIn()
    {
        HistoryRoot.SetActive(true);
        HistoryCanvasGroup.DOFade(1, 0.5f);
    }

    public void FadeOut()
    {
        // The root is hidden once the fade ends, so its close button stops taking clicks.
        HistoryCanvasGroup.DOFade(0, 0.5f).OnComplete(() => HistoryRoot.SetActive(false));
    }

    public void SetText(string text)
    {
        HistoryText.text = text;
    }
}
