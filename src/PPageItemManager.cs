/*
 * Builds a page's app icons from a PageItemsObj by instantiating one prefab per app under
 * ItemsParent. Each icon gets its sprite and a click handler that reports the app name to the
 * phone system. Items are refreshed in edit mode through OnValidate, in play mode in Awake, and
 * whenever PageItems is assigned.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PPageItemManager : MonoBehaviour
{
    [SerializeField] private GameObject ItemsParent;
    [SerializeField] private GameObject ItemPrefab; // Assume The prefab is an image

    [SerializeField] PageItemsObj m_PageItems;
    public PageItemsObj PageItems{
        get {return m_PageItems;}
        set {
            m_PageItems = value;
            UpdateItems();
        }
    }

    public void DestroySelf(bool AutoDestroyChildren = true)
    {
       if (!(ItemsParent is null) && AutoDestroyChildren){
            foreach (Transform item in ItemsParent.transform)
            {
                Destroy(item.gameObject);
            }
       }
        Destroy(gameObject);       
    }

    void OnValidate()
    {
        // Edit-mode refreshes come from OnValidate, and play-mode ones from Awake, so each mode
        // rebuilds through just one of these two paths.
        if (!Application.isPlaying) UpdateItems();
    }

    private void Awake()
    {
        if (Application.isPlaying)
            UpdateItems();
    }

    // Helper Special Purpose To In-Game Phone
    private void UpdateItems()
    {
        if (m_PageItems == null || ItemsParent == null || ItemPrefab == null)  return;
        
        // If count mismatches : totally rebuild
        if (ItemsParent.transform.childCount != m_PageItems.Apps.Count)
        {
            // Children are removed from the last index down, so indices still to be visited are
            // not shifted by a removal.
            for (int i = ItemsParent.transform.childCount - 1; i >= 0; i--)
            {
                // Destroy cannot be used outside play mode, so edit-mode rebuilds use
                // DestroyImmediate.
                if (!Application.isPlaying) DestroyImmediate(ItemsParent.transform.GetChild(i).gameObject);
                else Destroy(ItemsParent.transform.GetChild(i).gameObject);
            }

            for (int i = 0; i < m_PageItems.Apps.Count; i++)
            {
                var item = Instantiate(ItemPrefab, ItemsParent.transform);
                ApplyItemData(item, m_PageItems.Apps[i]);
            }
        }
        // Otherwise, update existing
        else
        {
            for (int i = 0; i < m_PageItems.Apps.Count; i++)
            {
                GameObject childItem = ItemsParent.transform.GetChild(i).gameObject;
                ApplyItemData(childItem, m_PageItems.Apps[i]);
            }
        }
    }

    private void ApplyItemData(GameObject item, InGameCellphoneAppIconObj data)
    {
        // Apply image
        var image = item.GetComponent<Image>();
        if (image != null)
        {
            image.sprite = data.Icon;
        }

        // Optionally handle clicks
        var btn = item.GetComponent<Button>();
        if (btn != null)
        {
            // Clears earlier handlers first, so refreshing the same icon does not stack several
            // click handlers on it.
            btn.onClick.RemoveAllListeners();
            // The app name is copied into a local variable, so the handler keeps this app's name
            // even if data changes later.
            string appName = data.AppName;
            btn.onClick.AddListener(() =>
            {
                InGameCellphoneSystem.instance.OnAppIconClicked(appName);
            });
        }
    }
}
