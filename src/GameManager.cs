using System;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// A single GameManager persists across scenes and holds the loaded settings, the game state and
/// the API credentials.
/// </summary>
public class GameManager : MonoBehaviour
{
    [SerializeField]
    private APICreds ApiCredentials;
    public APICreds GetApiCredentials()
    {
        return ApiCredentials;
    }
    // Singleton pattern
    public static GameManager instance { get; private set; }

    // Additional game manager logic
    public bool isLoaded => State != null && Settings != null;

    /// <summary>
    /// A duplicate instance hands its credentials to the existing one if that one has none, then
    /// destroys itself.
    /// </summary>
    private void Awake()
    {
        // If there is already an instance and it's not this one, destroy the current GameObject and return.
        if (instance != null && instance != this)
        {
            if (instance.ApiCredentials == null && ApiCredentials != null)
            {
                instance.ApiCredentials = ApiCredentials;
            }
            Destroy(gameObject);
            return;
        }

        // Assign the instance and mark this object as persistent.
        instance = this;
        // The instance survives scene loads, so State stays available after the main scene opens.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Runs before the first scene loads, so GameManager.instance exists before any other script's
    /// Start uses it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    private static void AutoCreate()
    {
        if (instance == null)
        {
            // The prefab from Resources is preferred so that serialized fields such as the
            // credentials are filled in; otherwise a bare component is made.
            var prefab = Resources.Load<GameManager>("GameManager");
            if (prefab != null)
                Instantiate(prefab);
            else
                new GameObject("GameManager").AddComponent<GameManager>();
        }
    }

    // Async saving
    public async Task SaveGameDataAsync(string path)
    {
        // The state is written to the given path, and the settings are always written to the fixed
        // settings path.
        await GameState.SaveState(State, path);
        await GameSettings.SaveSettings(Settings, FilePaths.GetSettingsPath());
    }

    public void ResetState()
    {
        State = new GameState();
    }


    /// <summary>
    /// Settings are loaded before the state. Returns false when the state failed to load; errors
    /// are logged rather than thrown.
    /// </summary>
    public async Task<bool> LoadGameDataAsync(string Path = null)
    {
        try
        {
            // Directly await the settings loading task
            Settings = await GameSettings.LoadSettings(FilePaths.GetSettingsPath());
            if (ApiCredentials != null)
            {
                try
                {
                    // ClientName is replaced with a device-based name when it is blank or when its
                    // first dash-separated part equals this fixed value.
                    if (string.IsNullOrWhiteSpace(ApiCredentials.TokenDto.ClientName) || ApiCredentials.TokenDto.ClientName.Split('-')[0].Equals("3e0ac90876734104ae0b5648b7ff03ef75e14474")) {
                        ApiCredentials.TokenDto.ClientName = $"{SystemInfo.deviceUniqueIdentifier}-{SystemInfo.operatingSystem}-{SystemInfo.processorModel}";
                    }
                    
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }

            // Directly await the state loading task
            State = await GameState.LoadState(Path);

            // Notify that loading is complete
            OnLoaded?.Invoke(this, State);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            // A State from an earlier load is kept, but this load failed.
            return false;
        }
        return State != null;
    }

    // Properties for game settings and state
    public GameSettings Settings { get; private set; }
    public GameState State { get; private set; }
    public APIMan ApiManager { get; private set; }

    public event EventHandler<GameState> OnLoaded;
}
