/*
 * Shows and hides a full-screen loading overlay with DOTween fades, and fills its texts and
 * progress bar from a LoadingOverlay_Info. OverlaySystem forwards both the info and the show and
 * hide calls here. The progress bar has its own fade, kept in one tween field so that each new
 * fade replaces the one running.
 */
#nullable enable
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LoadingOverlay_Info
{
    public string? LoadingText;
    public string? LoadingDescriptionText;
    public string? LoadingDialogueText;
    public string? LoadingDialogueName;
    /// <summary>
    /// Zero or below hides the progress bar. Above zero shows it at that fill, from 0 to 1.
    /// </summary>
    public float Progress01;
}

public class LoadingOverlayManager : MonoBehaviour
{
    #nullable disable
    [SerializeField] private GameObject LoadingScreenRoot;
    [SerializeField] private CanvasGroup LoadingScreenRootCanvasGroup;
    [SerializeField] private TMP_Text LoadingTextTmpro;
    [SerializeField] private TMP_Text LoadingDescriptionTextTmpro;
    [SerializeField] private TMP_Text LoadingScreenDialogueTmpro;
    [SerializeField] private TMP_Text LoadingScreenDialogueNameTmpro;
    [SerializeField] private Slider LoadingProgressSlider;
    [SerializeField] private CanvasGroup LoadingProgressbarCanvasGroup;
    private Tween LoadingProgressbarTween;
    
    /// <summary>
    /// Null texts leave the shown text as it is, so a caller can reuse one info object and set only
    /// what changes. For example, Progress01 0.4 fades the bar in and sets the slider to 0.4 at
    /// once. A later call with 0 fades the bar out and only then empties it.
    /// </summary>
    public void UpdateLoadingInfo(LoadingOverlay_Info LI)
    {
        if (LI.LoadingText != null)
        {
            LoadingTextTmpro.text = LI.LoadingText;
        }

        if (LI.LoadingDescriptionText != null)
        {
            LoadingDescriptionTextTmpro.text = LI.LoadingDescriptionText;
        }

        if (LI.LoadingDialogueText != null)
        {
            LoadingScreenDialogueTmpro.text = LI.LoadingDialogueText;
        }

        if (LI.LoadingDialogueName != null)
        {
            LoadingScreenDialogueNameTmpro.text = LI.LoadingDialogueName;
        }

        if (LI.Progress01 > 0)
        {
            ShowLoadingProgressbar();
            LoadingProgressSlider.value = LI.Progress01;
            return;
        }
        HideLoadingProgressbar();
    }

    void HideLoadingProgressbar()
    {
        // The slider is reset only once the fade-out has finished, so the bar doesn't visibly drop
        // back to empty. A fade still running is killed first, so only the latest one plays.
        LoadingProgressbarTween?.Kill();
        LoadingProgressbarTween = DOTween.To(() => LoadingProgressbarCanvasGroup.alpha, (x) => LoadingProgressbarCanvasGroup.alpha = x, 0f, 0.3f).OnComplete(() => LoadingProgressSlider.value = 0);
    }

    void ShowLoadingProgressbar()
    {
        LoadingProgressbarTween?.Kill();
        LoadingProgressbarTween = DOTween.To(() => LoadingProgressbarCanvasGroup.alpha, (x) => LoadingProgressbarCanvasGroup.alpha = x, 1f, 0.3f);
    }

    public void ShowLoadingScreen()
    {
        // The root is enabled before the fade starts, so the fade from the current alpha is
        // visible.
        LoadingScreenRoot.SetActive(true);
        LoadingScreenRootCanvasGroup.DOFade(1, 0.5f);
    }

    public void HideLoadingScreen()
    {
        // The root is disabled only after the 0.5-second fade ends, so the overlay stays on screen
        // while fading.
        DOTween.To(() => LoadingScreenRootCanvasGroup.alpha, (x) => LoadingScreenRootCanvasGroup.alpha = x, 0f, 0.5f).onComplete += () => LoadingScreenRoot.SetActive(false);
    }

    void Awake()
    {
        // Hide Loading overlay
        LoadingScreenRoot.SetActive(false);
        // Starting at alpha 0 makes the first ShowLoadingScreen fade in from transparent.
        LoadingScreenRootCanvasGroup.alpha = 0;

        // Default values
        LoadingTextTmpro.text = "Loading...";
        LoadingDescriptionTextTmpro.text = "";
        LoadingScreenDialogueTmpro.text = "";
        LoadingScreenDialogueNameTmpro.text = "";
        LoadingProgressSlider.value = 0;
        LoadingProgressbarCanvasGroup.alpha = 0f;
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
