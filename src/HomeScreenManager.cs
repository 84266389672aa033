/*
 * Runs the home screen. Start wires both button sets, then starts a coroutine that loads game data
 * if needed and picks which menu to show. It also fetches a per-version message from a remote base
 * address. The background starts as the clean texture, with the logo and buttons hidden, and
 * switches to the ready texture once a menu is chosen. Whether a game counts as in progress
 * depends only on the loaded State having a non-blank CurrentScript. Start, Continue and New Game
 * all load the main game scene through Addressables, and New Game first replaces State with an
 * empty one.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Holds the buttons shown when no game is in progress; it is serializable so the Inspector can
/// assign them as one group.
/// </summary>
[System.Serializable]
public class NoGameInProgressMainMenuButtons
{
    public Button StartBtn;
    public Button LoadBtn;
    public Button GalleryBtn;
    public Button SettingsBtn;
    public Button ExitBtn;
}

/// <summary>
/// Holds the buttons shown when the loaded State has a script in progress.
/// </summary>
[System.Serializable]
public class GameInProgressMainMenuButtons
{
    public Button ContinueBtn;
    public Button NewGameBtn;
    public Button LoadBtn;
    public Button GalleryBtn;
    public Button SettingsBtn;
    public Button ExitBtn;
}

public class HomeScreenManager : MonoBehaviour
{
    [SerializeField]
    MessageBoxSpriteController MessageBoxController;
    [SerializeField]
    GameObject MessageBoxRootGameObject;
    [SerializeField]
    private GameInProgressMainMenuButtons MainMenuGameInProgressButtonsUI;
    [SerializeField]
    private NoGameInProgressMainMenuButtons MainMenuNoGameInProgressButtonsUI;
    [SerializeField]
    private Texture2D HomeScreen_Clean;
    [SerializeField]
    private Texture2D HomeScreen_Ready;
    [SerializeField]
    private RawImage BackgroundImageUI;
    [SerializeField]
    private GameObject LoadingBarRootGameObject;

    private Slider LoadingSlider;
    private CanvasGroup LoadingSliderCanvasGroup;

    [SerializeField]
    private GameObject MainMenuControls_GameInProgressRootGameObject;
    [SerializeField]
    private GameObject MainMenuControls_NoGameInProgressRootGameObject;
    [SerializeField]
    private GameObject Logo_Root;


    [SerializeField]
    private GameObject LoadSaveScreenRoot;

    [SerializeField]
    private AssetReference MainGameScene;
    
    
    [SerializeField]
    private GalleryManager galleryManager;

    /// <summary>
    /// The fetched file name is this base, plus the app version with dots replaced by underscores,
    /// plus .txt.
    /// </summary>
    [SerializeField]
    private string MessageUrlBase = "https://cdn.studio.example/messages/";
    void Awake()
    {
    }

    /// <summary>
    /// Fetches the text at msgPath with a 10-second timeout. On failure it calls onComplete with
    /// null. Otherwise it trims the text and calls onComplete, unless the text is exactly none, in
    /// which case the callback never runs.
    /// </summary>
    public IEnumerator GetMessage(string msgPath, System.Action<string> onComplete)
    {
        using (UnityWebRequest request = UnityWebRequest.Get(msgPath))
        {

            request.timeout = 10;
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError($"Failed to fetch version: {request.error}");
                onComplete?.Invoke(null);
                yield break;
            }

            string versionText = request.downloadHandler.text?.Trim();
            Debug.Log($"Fetched message: {versionText}");
            if(!versionText.Equals("none"))
            onComplete?.Invoke(versionText);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // These must be set before LoadHomeScreenPerStateCoroutine runs, because that coroutine
        // uses the slider and the canvas group.
        LoadingSlider = LoadingBarRootGameObject.GetComponent<Slider>();
        LoadingSliderCanvasGroup = LoadingBarRootGameObject.GetComponent<CanvasGroup>();

        MainMenuGameInProgressButtonsUI.ExitBtn.onClick.AddListener(OnExitBtn);
        MainMenuGameInProgressButtonsUI.ContinueBtn.onClick.AddListener(OnContinueBtn);
        MainMenuGameInProgressButtonsUI.NewGameBtn.onClick.AddListener(OnNewGameBtn);
        MainMenuGameInProgressButtonsUI.LoadBtn.onClick.AddListener(OnLoadBtn);
        MainMenuGameInProgressButtonsUI.GalleryBtn.onClick.AddListener(OnGalleryBtn);
        MainMenuGameInProgressButtonsUI.SettingsBtn.onClick.AddListener(OnSettingsBtn);

        MainMenuNoGameInProgressButtonsUI.ExitBtn.onClick.AddListener(OnExitBtn);
        MainMenuNoGameInProgressButtonsUI.StartBtn.onClick.AddListener(OnStartBtn);
        MainMenuNoGameInProgressButtonsUI.LoadBtn.onClick.AddListener(OnLoadBtn);
        MainMenuNoGameInProgressButtonsUI.GalleryBtn.onClick.AddListener(OnGalleryBtn);
        MainMenuNoGameInProgressButtonsUI.SettingsBtn.onClick.AddListener(OnSettingsBtn);

        StartCoroutine(LoadHomeScreenPerStateCoroutine());
        var ver = Application.version;
        // For example, version 1.2.3 becomes 1_2_3, which gives the base plus 1_2_3.txt.
        var nVer = ver.Replace('.','_');
        var url = MessageUrlBase + nVer + ".txt";
        StartCoroutine(GetMessage(url, (res) =>
        {

            // A null or blank result shows nothing; otherwise the message box appears, and any
            // answer hides it again.
            if (!string.IsNullOrWhiteSpace(res))
            {
                this.MessageBoxRootGameObject.SetActive(true);
                MessageBoxController.SetMessage(res, false);
                MessageBoxController.OnResultCallback = (result) =>
                {
                    this.MessageBoxRootGameObject.SetActive(false);
                };
                MessageBoxController.FadeIn();
            }
        }));

    }


    /// <summary>
    /// Hides the logo and buttons while loading and loads game data only if GameManager is not yet
    /// loaded. It then shows one of the two menus and the ready background.
    /// </summary>
    IEnumerator LoadHomeScreenPerStateCoroutine()
    {
        Logo_Root.SetActive(false);
        HideHomeScreenButtons();
        BackgroundImageUI.texture = HomeScreen_Clean;

        if (GameManager.instance.isLoaded == false)
        {
            this.LoadingBarRootGameObject.SetActive(true);
            this.LoadingSliderCanvasGroup.alpha = 1f;
            this.LoadingSlider.value = 1f;
            var loadTask = GameManager.instance.LoadGameDataAsync();
           
            // Polls the task once per frame, so the main thread keeps rendering while loading
            // runs.
            while (loadTask.IsCompleted == false)
            {
                yield return null;

            }

            this.LoadingBarRootGameObject.SetActive(false);
        }

        // A failed load leaves State null, which shows the menu for no game in progress.
        if (string.IsNullOrWhiteSpace(GameManager.instance.State?.CurrentScript))
        {
            ShowHomeScreenButtons(false);
        }
        else
        {
            ShowHomeScreenButtons(true);
        }

        BackgroundImageUI.texture = HomeScreen_Ready;
        Logo_Root.SetActive(true);
    }
    // Update is called once per frame
    void Update()
    {

    }

    public void HideHomeScreenButtons()
    {
        this.MainMenuControls_GameInProgressRootGameObject.SetActive(false);
        this.MainMenuControls_NoGameInProgressRootGameObject.SetActive(false);
    }
    /// <summary>
    /// Leaves exactly one of the two menu roots active: true shows the in-progress set, false shows
    /// the other.
    /// </summary>
    public void ShowHomeScreenButtons(bool GameInProgress)
    {
        if (GameInProgress)
        {
            this.MainMenuControls_GameInProgressRootGameObject.SetActive(true);
            this.MainMenuControls_NoGameInProgressRootGameObject.SetActive(false);
        }
        else
        {   
            this.MainMenuControls_GameInProgressRootGameObject.SetActive(false);
            this.MainMenuControls_NoGameInProgressRootGameObject.SetActive(true);
        }
    }

    public void OnStartBtn()
    {
        // Single mode replaces the home scene; a failed load is only logged here.
        Addressables.LoadSceneAsync(MainGameScene, LoadSceneMode.Single, true).Completed += (op) =>
        {
            if (op.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                Debug.LogException(op.OperationException);
            }
        };
    }

    /// <summary>
    /// Loads the same scene as OnStartBtn, without touching GameManager's State.
    /// </summary>
    public void OnContinueBtn()
    {
        Addressables.LoadSceneAsync(MainGameScene, LoadSceneMode.Single, true).Completed += (op) =>
        {
            if (op.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                Debug.LogException(op.OperationException);
            }
        };
    }

    public void OnLoadBtn()
    {
        // Only activates the saves screen root; nothing here closes it.
        LoadSaveScreenRoot.SetActive(true);
    }

    public void OnGalleryBtn()
    {
        galleryManager.OpenGallery();
    }

    public void OnSettingsBtn()
    {

    }

    /// <summary>
    /// Application.Quit has no effect in the Editor.
    /// </summary>
    public void OnExitBtn()
    {
        Application.Quit();
    }



    public void OnNewGameBtn()
    {
        // State is replaced before the scene loads, so the new game starts with no variables and
        // CurrentLine at -1.
        GameManager.instance.ResetState();
        OnStartBtn();
    }
}
