/*
 * Drives one row in the saves list. SetSaveInfo fills the name and date labels and keeps the
 * save's GUID. A click loads that save through GameManager and opens the main game scene via
 * Addressables, but only if the load succeeds.
 */
using System.Globalization;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SavePrefabMgr : MonoBehaviour
{
    [SerializeField]
    private TMP_Text NameText;
    [SerializeField]
    private TMP_Text DateText;
    [SerializeField]
    private Button ItemButton;
    [SerializeField]
    private AssetReference MainGameScene;
    private string SaveGUID = string.Empty;
    public void SetSaveInfo(SaveInfo info)
    {
        this.NameText.text = info.SaveName;
        // Invariant culture keeps this layout the same whatever the device locale is.
        this.DateText.text = info.SaveDateTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
        this.SaveGUID = info.GUID;
    }

    public string GetSaveGUID()
    {
        return this.SaveGUID;
    }
    // Start is called before the first frame update
    void Awake()
    {
        this.ItemButton.onClick.RemoveAllListeners();
    }
    void Start()
    {

        // Listeners are cleared in Awake and this handler is added in Start, so the button carries
        // just this one handler.
        this.ItemButton.onClick.AddListener(OnItemClicked);
        



    }
    private async void OnItemClicked()
    {
        if (await GameManager.instance.LoadGameDataAsync(FilePaths.GetSavePath(this.SaveGUID)))
        {
            Addressables.LoadSceneAsync(MainGameScene, LoadSceneMode.Single, true).Completed += (op) =>
            {
                if (op.Status != UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    Debug.LogException(op.OperationException);
                }
            };
        }



    }
    // Update is called once per frame
    void Update()
    {

    }



}
