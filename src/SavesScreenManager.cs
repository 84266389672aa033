/*
 * Fills the saves screen. Awake removes every existing child of the content root, then Start
 * creates one prefab item for each SaveInfo in the loaded settings.
 */
using UnityEngine;

public class SavesScreenManager : MonoBehaviour
{
    [SerializeField]
    private GameObject SaveScreenContentRoot;

    [SerializeField]
    private GameObject SaveItemPrefab;
    void Awake()
    {
        for (int i = SaveScreenContentRoot.transform.childCount - 1; i >= 0; i--)
        {
            // Removes the children at once, before Start adds new items; counting down keeps the
            // child indices valid.
            DestroyImmediate(SaveScreenContentRoot.transform.GetChild(i).gameObject);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        var listAssets = GameManager.instance.Settings.SaveInfos;
        foreach (var asset in listAssets)
        {
            var obj = Instantiate(SaveItemPrefab, this.SaveScreenContentRoot.transform);
            obj.GetComponent<SavePrefabMgr>().SetSaveInfo(asset);

        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
