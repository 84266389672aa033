/*
 * Shows a message with an OK button and an optional Cancel button on a CanvasGroup. Each button
 * fades the group out over half a second, then reports its result through OnResultCallback.
 */
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MessageBoxSpriteController : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private Button OKBtn;
    [SerializeField] private Button CancelBtn;
    [SerializeField] private CanvasGroup ThisCanvasGroup;

    public Action<MessageBoxResult> OnResultCallback;

    public void FadeIn()
    {
        ThisCanvasGroup.DOFade(1, 0.5f);
    }

    public void FadeOut()
    {
        ThisCanvasGroup.DOFade(0, 0.5f);
    }

    private void Awake()
    {
        // Serialized references left unset fall back to components on this same GameObject.
        if (text == null) text = GetComponent<TMP_Text>();
        if (ThisCanvasGroup == null) ThisCanvasGroup = GetComponent<CanvasGroup>();

        // OnResultCallback is read when the fade completes, so a callback assigned during the fade
        // still gets the result.
        OKBtn.onClick.AddListener(() => { 
            ThisCanvasGroup.DOFade(0, 0.5f).OnComplete(() => {
                OnResultCallback?.Invoke(MessageBoxResult.OK);
            });
        });
        CancelBtn.onClick.AddListener(() => {
            ThisCanvasGroup.DOFade(0, 0.5f).OnComplete(() => {
                OnResultCallback?.Invoke(MessageBoxResult.Cancel);
            });
        });
    }

    /// <summary>
    /// A null message keeps the current text, but Cancel's visibility is set on every call.
    /// </summary>
    public void SetMessage(string message, bool CancelVisible)
    {
        if (message != null) text.text = message;
        if (CancelVisible) CancelBtn.gameObject.SetActive(true);
        else CancelBtn.gameObject.SetActive(false);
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
