/*
 * Turns Space presses, UI buttons and debug keys into story steps for a StoryManager, and keeps
 * the first instance as a static singleton. Every step ends in StoryManager.OnTap. It comes either
 * from SpaceOrTap or from one of two coroutines. Auto mode taps every 0.2 seconds while BlockNext
 * is false, and skip taps about once a frame until BlockNext turns true. A manual step cancels
 * auto mode. The X button saves on a worker thread and then loads the home scene back on the main
 * thread.
 */
using System.Collections;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

class InputManager : MonoBehaviour
{
    [SerializeField] private StoryManager storyManager;
    [SerializeField] private Button XButton;
    [SerializeField] private Button AutoButton;
    [SerializeField] private Button HistoryButton;
    [SerializeField] private Button SkipButton;

    [SerializeField] private AssetReference HomeScreenScene;

    private SynchronizationContext unityContext;

    bool AutoSkip;
    Coroutine autoCoroutine;

    public static InputManager instance;


    IEnumerator XCoroutine()
    {
        // This is captured on the main thread, so the worker task can post the scene load back to
        // Unity's thread.
        unityContext = SynchronizationContext.Current;
        OverlaySystem.instance.ShowLoadingOverlay();

        // The 0.6 seconds outlast the overlay's 0.5-second fade-in, so the screen is covered
        // before saving starts.
        yield return new WaitForSeconds(.6f);

        var savePath = GameState.DefaultSavePath;
        // OnTap leaves CurrentLine one past the line it stopped on. Stepping back saves that shown
        // line, which the loader's first OnTap runs again.
        if (GameManager.instance.State.CurrentLine > 0)
        {
            GameManager.instance.State.CurrentLine -= 1;
        }

        // Nothing awaits this task. If the save fails, the error is logged and the home scene is
        // not loaded.
        Task.Run(async () =>
        {
            try
            {
                await GameManager.instance.SaveGameDataAsync(savePath);

                unityContext.Post(_ =>
                {
                    _ = Addressables.LoadSceneAsync(HomeScreenScene);
                }, null);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        });
    }

    public void XButtonClicked()
    {
        StartCoroutine(XCoroutine());
    }




    public void AutoButtonClicked()
    {


        if (AutoSkip)
        {
            AutoSkip = false;
            // The running loop is stopped, so turning auto on again at once starts only one loop.
            StopCoroutine(autoCoroutine);
        }
        else
        {
            AutoSkip = true;
            autoCoroutine = StartCoroutine(AutoCoroutine());
        }
    }

    public void HistoryButtonClicked()
    {
        OverlaySystem.instance.DialogueHistoryFadeIn();
    }

    public void SkipButtonClicked()
    {
        StartCoroutine(SkipCoroutine());
    }

    IEnumerator SkipCoroutine()
    {
        // WaitForSeconds resumes on a later frame, so this taps at most once per frame until
        // something sets BlockNext.
        while (!instance.BlockNext)
        {
            storyManager.OnTap();
            yield return new WaitForSeconds(0.01f);
        }
    }

    IEnumerator AutoCoroutine()
    {

        while (AutoSkip)
        {
            // While blocked, auto mode checks again each frame instead of tapping.
            if (instance.BlockNext)
            {
                yield return null;
            }
            else
            {
                storyManager.OnTap();
                yield return new WaitForSeconds(0.2f);
            }
        }

        yield return null;
    }


    /// <summary>
    /// Set from outside this class. True stops SpaceOrTap and auto mode from tapping, and ends
    /// skip.
    /// </summary>
    public bool BlockNext { get; set; }

    void Awake()
    {
        // Listeners are wired only on the instance that becomes the singleton. Duplicates are
        // destroyed before wiring anything.
        if (instance == null)
        {
            XButton.onClick.AddListener(XButtonClicked);
            AutoButton.onClick.AddListener(AutoButtonClicked);
            HistoryButton.onClick.AddListener(HistoryButtonClicked);
            SkipButton.onClick.AddListener(SkipButtonClicked);

            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }


    public void JumpStoryTo(string destination)
    {
        storyManager.JumpTo(destination);
    }

    void Update()
    {
        try
        {
            if (Input.GetKeyDown(KeyCode.Space))
            {
                SpaceOrTap();
            }
            // Debug Keys
            else if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                // Debug keys move the position by one line without running it. Nothing here keeps
                // the value in range.
                GameManager.instance.State.CurrentLine--;
                Debug.Log($"CurrentLine Set to {GameManager.instance.State.CurrentLine}");
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                GameManager.instance.State.CurrentLine++;
                Debug.Log($"CurrentLine Set to {GameManager.instance.State.CurrentLine}");
            }
            else if (Input.GetKeyDown(KeyCode.R))
            {
                // Clearing the live cache first means taps during the reload find no lines and do
                // nothing until the new list arrives.
                storyManager.GetCurrentScriptLinesCache.Clear();
                storyManager.Reload();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogException(e, this);
        }
    }

    public void OnTap()
    {
        // Update already handles a Space press this frame, so this returns to keep one press from
        // stepping twice.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            return;
        }
        SpaceOrTap();
    }

    public void SpaceOrTap()
    {
        // When AutoSkip is true, autoCoroutine holds the loop that AutoButtonClicked started. Any
        // manual step ends auto mode.
        if (AutoSkip)
        {
            AutoSkip = false;
            StopCoroutine(autoCoroutine);
        }

        if (!BlockNext)
        {
            storyManager.OnTap();
        }
    }
}
