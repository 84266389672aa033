/*
 * Keeps one static instance as the entry point for overlay UI. It forwards loading-screen calls to
 * a LoadingOverlayManager and dialogue-history calls to a history manager. DisplayAlert creates a
 * new popup from a prefab under the overlay root for each call and hands it the text and timeout.
 * Any later duplicate of this component destroys its whole game object in Awake.
 */
#nullable enable
using UnityEngine;

public class OverlaySystem : MonoBehaviour
{
    #nullable disable
    public static OverlaySystem instance;
    [SerializeField] private GameObject OverlayRoot;

    [SerializeField] private GameObject PopupAlertPrefab;

    [SerializeField] private LoadingOverlayManager loadingOverlayManager;

    [SerializeField] DialogueHistoryManager dhman;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    public void DialogueHistoryFadeIn()
    {
        dhman.FadeIn();
    }
    public void DialogueHistoryFadeOut()
    {
        dhman.FadeOut();
    }

    public void SetDialogueHistoryText(string text)
    {
        dhman.SetText(text);
    }

    public void UpdateLoadingInfo(LoadingOverlay_Info info)
    {
        loadingOverlayManager.UpdateLoadingInfo(info);
    }

    public void ShowLoadingOverlay()
    {
        loadingOverlayManager.ShowLoadingScreen();
    }

    public void HideLoadingOverlay()
    {
        loadingOverlayManager.HideLoadingScreen();
    }

    public void DisplayAlert(string text, float timeout)
    {
        var obj = Instantiate(PopupAlertPrefab, OverlayRoot.transform);
        obj.GetComponent<PopupAlertManager>().DisplayAlert(text, timeout);
    }

    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
