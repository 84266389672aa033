/*
 * Drives the startup screen: Start first runs the Addressables pass (clear the cached essentials,
 * initialize, update catalogs if newer ones exist, then size and download the essentials label),
 * then awaits the game-data load, and loads the next scene only if that succeeds. Every step
 * writes into the shared CurrentProgress and raises OnProgress, whose handler is set in Awake; it
 * stores the value and calls UpdateStatus to refresh the slider and texts. Awake must run before
 * the first OnProgress call, and Unity's Awake-before-Start order ensures this. Any exception from
 * the chain lands in Start's catch, which only logs it and leaves the screen up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.SceneManagement;
using UnityEngine.ResourceManagement.ResourceProviders;

public class LoadingSceneController : MonoBehaviour
{
    /// <summary>
    /// Only this many of the last lines of the details text are kept; UpdateStatus trims the older
    /// ones.
    /// </summary>
    [SerializeField] int DetailsTextMaxLines = 6;
    [SerializeField] AssetLabelReference EssentialsLabelReference;
    [SerializeField] Slider LoadingSlider;
    [SerializeField] GameObject SliderRootGameObject;
    [SerializeField] GameObject DetailedInfoRootGameObject;
    [SerializeField] CanvasGroup CanvasGroupToFade;
    [SerializeField] AssetReference SceneToLoadAfterDone;
    public TMP_Text PhaseTmpro;
    public TMP_Text DetailsTmpro;
    public TMP_Text BytesTextTmpro;
    public TMP_Text Percent0100Tmpro;
    public TMP_Text LargeTitleTmpro;

    /// <summary>
    /// Shared progress snapshot: the async steps change it and pass it through OnProgress, which
    /// writes it back and redraws.
    /// </summary>
    private Progress CurrentProgress;
    public MessageBox messageBox;

    /// <summary>
    /// Assigns only when the text differs, so unchanged fields are not rewritten on every progress
    /// tick.
    /// </summary>
    protected void UpdateIfChanged(TMP_Text field, string value)
    {
        if (field.text != value)
        {
            field.text = value;
        }
    }

    private void UpdateStatus()
    {
        // A zero percentage hides the slider and the detail panel, so phases before the download
        // show only the titles.
        if (CurrentProgress.Percent01 > 0)
        {
            SliderRootGameObject.SetActive(true);
            DetailedInfoRootGameObject.SetActive(true);
            LoadingSlider.value = CurrentProgress.Percent01;
        }
        else
        {
            SliderRootGameObject.SetActive(false);
            DetailedInfoRootGameObject.SetActive(false);
        }



        UpdateIfChanged(PhaseTmpro, CurrentProgress.Phase);
        UpdateIfChanged(LargeTitleTmpro, CurrentProgress.LargeTitleText);

        string[] lines = CurrentProgress.Details.Split('\n');
        if (lines.Length > DetailsTextMaxLines)
        {
            CurrentProgress.Details = string.Join("\n", lines, lines.Length - DetailsTextMaxLines, DetailsTextMaxLines);
        }
        UpdateIfChanged(DetailsTmpro, CurrentProgress.Details);
        // Bytes are shown in MiB with three decimals; for example, 1572864 bytes gives 1.500.
        UpdateIfChanged(BytesTextTmpro, $"{(CurrentProgress.DownloadedBytes / 1024d / 1024d):F3} / {(CurrentProgress.TotalBytes / 1024d / 1024d):F3} MB");
        UpdateIfChanged(Percent0100Tmpro, $"{(CurrentProgress.Percent01 * 100):F2}%");
    }

    event System.Action<Progress> OnProgress;

    private async Task<long> InitializeDownloadAsync(CancellationToken ct = default)
    {
        CurrentProgress.LargeTitleText = "Loading essential assets...";
        CurrentProgress.Phase = "Initializing";
        // Drops the locally cached bundles for the essentials label before anything else; the true
        // argument releases the handle once it is done.
        var clearCache = Addressables.ClearDependencyCacheAsync(EssentialsLabelReference.RuntimeKey, true);
        clearCache.Completed += (obj) =>
        {
            Debug.Log("Cleared cache for " + EssentialsLabelReference.RuntimeKey);
        };
        await clearCache.Task;
        CurrentProgress.Percent01 = 0;
        OnProgress(CurrentProgress);
        var init = Addressables.InitializeAsync();
        await init.Task;

        // Start passes no token, so these checks only fire for a caller that supplies one.
        ct.ThrowIfCancellationRequested();



        CurrentProgress.Phase = "Checking for updates";
        AsyncOperationHandle<List<string>> checkHandle = Addressables.CheckForCatalogUpdates();
        List<string> cats = new List<string>();

        // cats starts as an empty list, so if the handler leaves it empty or sets it to null, the
        // catalog update is skipped.
        checkHandle.Completed += (obj) =>
        {

            cats = checkHandle.Result;
        };
        await checkHandle.Task;
        ct.ThrowIfCancellationRequested();
        if (cats != null && cats.Count > 0)
        {

            CurrentProgress.Phase = "Getting update info";
            OnProgress(CurrentProgress);
            var updateHandle = Addressables.UpdateCatalogs(cats);
            await updateHandle.Task;

        }
        ct.ThrowIfCancellationRequested();
        CurrentProgress.Phase = "Calculating download size";


        AsyncOperationHandle<long> sizeH = Addressables.GetDownloadSizeAsync(EssentialsLabelReference.RuntimeKey);
        await sizeH.Task;
        long totalBytes = sizeH.Result;
        Addressables.Release(sizeH);

        // With nothing to download, the method returns early and the bar stays hidden.
        if (totalBytes <= 0) return 0;
        ct.ThrowIfCancellationRequested();

        CurrentProgress.Phase = "Downloading";
        AsyncOperationHandle dl = Addressables.DownloadDependenciesAsync(new object[] { EssentialsLabelReference.RuntimeKey }, Addressables.MergeMode.Union);

        // Polls the download status and yields on each pass so frames keep rendering during the
        // download.
        while (!dl.IsDone)
        {
            ct.ThrowIfCancellationRequested();

            var status = dl.GetDownloadStatus();

            // The ratio is squeezed into 0.01..0.98. For example, 50 of 100 MB gives Lerp(0.01,
            // 0.98, 0.5) = 0.495, so a started download never reads 0, which keeps the bar
            // visible, and it never shows 100% before completion.
            CurrentProgress.Percent01 = Mathf.Lerp(0.01f, 0.98f, ((float)status.DownloadedBytes) / status.TotalBytes);
            CurrentProgress.TotalBytes = status.TotalBytes;
            CurrentProgress.DownloadedBytes = status.DownloadedBytes;
            OnProgress(CurrentProgress);

            await Task.Yield();
        }
        // A failed download throws; Start's catch logs it, and the game data is never loaded.
        var dlStatus = dl.Status;
        Addressables.Release(dl);
        if (dlStatus != AsyncOperationStatus.Succeeded)
        {
            throw new Exception("Addressables download failed");
        }
        OnProgress(CurrentProgress);

        return totalBytes;
    }

    /// <summary>
    /// Resets the percentage to 0, which hides the bar, then awaits the game manager's data load.
    /// On false it shows an error title and returns false, so Start stops before loading the next
    /// scene.
    /// </summary>
    private async Task<bool> LoadGameStateAsync(CancellationToken ct = default)
    {
        CurrentProgress.LargeTitleText = "Loading Game...";
        CurrentProgress.Phase = "Please wait...";
        CurrentProgress.Percent01 = 0;
        OnProgress(CurrentProgress);
        ct.ThrowIfCancellationRequested();

        var success = await GameManager.instance.LoadGameDataAsync(null);

        if (!success)
        {
            CurrentProgress.LargeTitleText = "Loading failed.";
            CurrentProgress.Phase = "Error loading game data.";
            OnProgress(CurrentProgress);
        }

        return success;
    }

    private void Awake()
    {
        CurrentProgress = default;
        CurrentProgress.Percent01 = 0;
        CurrentProgress.DownloadedBytes = 0;
        CurrentProgress.TotalBytes = 0;
        CurrentProgress.Details = "";
        CurrentProgress.Phase = "";
        // The handler copies the passed snapshot back into CurrentProgress before redrawing; every
        // step passes CurrentProgress itself.
        OnProgress = progress =>
        {
            CurrentProgress = progress;
            UpdateStatus();
        };
    }

    /// <summary>
    /// Start is async void, so nothing awaits it, and exceptions must be caught here or they go
    /// unobserved.
    /// </summary>
    private async void Start()
    {
        try
        {
            LoadingSlider.value = 0;
            LoadingSlider.interactable = false;
            SliderRootGameObject.SetActive(false);
            DetailedInfoRootGameObject.SetActive(false);

            UpdateStatus();

            await InitializeDownloadAsync();
            bool loadSuccess = await LoadGameStateAsync();
            // The failure text set by LoadGameStateAsync stays on screen and no scene is loaded.
            if (!loadSuccess)
            {
                return;
            }

            // Single mode replaces the loaded scenes, including this one; the scene activates on
            // load, with priority 100.
            var sceneLoad = Addressables.LoadSceneAsync(SceneToLoadAfterDone, LoadSceneMode.Single, true, 100);
            sceneLoad.Completed += op =>
            {
                if (op.Status != AsyncOperationStatus.Succeeded)
                    Debug.LogException(op.OperationException);
            };
        }
        catch (Exception ex)
        {
            Debug.LogError("Failed to initialize loading screen.");
            Debug.LogException(ex);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Lowers alpha by 0.01 per wait of 0.01 s, so a full fade takes about 100 steps, which is a
    /// second or more at low frame rates.
    /// </summary>
    IEnumerator ProgressBarFadeOut()
    {

        while (CanvasGroupToFade.alpha > 0)
        {
            CanvasGroupToFade.alpha -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    IEnumerator ProgressBarFadeIn()
    {

        while (CanvasGroupToFade.alpha < 1)
        {
            CanvasGroupToFade.alpha += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }
}
