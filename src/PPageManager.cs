/*
 * Builds a row of swipeable pages of app icons, one indicator dot per page, and a fixed bottom row
 * of icons from two assets, then slides a container between pages. UpdatePages creates or
 * refreshes these children. It runs from OnValidate in the editor and from Awake in play mode, so
 * the hierarchy can be built ahead of time and reused. GoToPage moves the highlighted dot and
 * tweens SwipeTarget one page width per index. Each icon's button passes its app name to
 * InGameCellphoneSystem.
 */
#nullable enable
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PPageManager : MonoBehaviour
{
    #nullable disable
    [SerializeField] private GameObject DotsParent;
    [SerializeField] private GameObject DotPrefab;

    [SerializeField] private GameObject PagesParent;

    [SerializeField] private GameObject PagePrefab;

    [SerializeField] private PagesObj PagesContainer;

    [SerializeField] private GameObject StaticBottomAppsParent;
    [SerializeField] private PageItemsObj AppPageStaticBottomAppsObj;
    [SerializeField] private GameObject AppIconPrefab;



    [SerializeField] private RectTransform SwipeTarget;

    [SerializeField] private RectTransform PagePrefabRectTransform;
    /// <summary>
    /// Holds the anchored position of page 0, recorded in Awake. Every page offset is measured from
    /// it.
    /// </summary>
    private Vector2 SwipeTargetDefaultPosition;
    /// <summary>
    /// Indexed by page number. GoToPage expects one dot per page.
    /// </summary>
    private System.Collections.Generic.List<PPageDotPrefabMgr> DotsMgrs = new();

    /// <summary>
    /// Starts at 0, matching the first dot that Awake makes big.
    /// </summary>
    private int CurrentPage;

    private void Update()
    {
        // The L and R keys step pages from the keyboard.
        if (Input.GetKeyDown(KeyCode.L))
        {
            SwipeLeft();
        }
        else if (Input.GetKeyDown(KeyCode.R))
        {
            SwipeRight();
        }
    }

    private void OnValidate()
    {
        // In play mode Awake builds the pages instead, so inspector edits during play don't
        // rebuild them.
        if (Application.isPlaying)
        {
            return;
        }

        UpdatePages();
    }


    private void Awake()
    {
        // This is read before UpdatePages or any swipe, so it holds the container's resting
        // position.
        SwipeTargetDefaultPosition = SwipeTarget.anchoredPosition;

        if (Application.isPlaying)
        {

            UpdatePages();
        }

        // UpdatePages fills DotsMgrs only when it rebuilds and returns early on its reuse path. So
        // the list is collected again here from the dots now under DotsParent, and only the first
        // dot is made big.
        DotsMgrs.Clear();
        DotsMgrs = DotsParent.GetComponentsInChildren<PPageDotPrefabMgr>().ToList();

        if (DotsMgrs.Count > 0)
        {
            DotsMgrs[0].IsBigDot = true;
        }
        for (var i = 1; i < DotsMgrs.Count; i++)
        {
            DotsMgrs[i].IsBigDot = false;
        }
    }

    void ApplyAppItemData(GameObject item, InGameCellphoneAppIconObj data)
    {
        var IconImg = item.GetComponent<Image>();
        if (IconImg != null)
        {
            IconImg.sprite = data.Icon;
        }

        var IconButton = item.GetComponent<Button>();
        if (IconButton != null)
        {
            // Clearing first keeps a reused icon from collecting one more listener on every
            // refresh.
            IconButton.onClick.RemoveAllListeners();
            // Copied now, so a click passes the name from this refresh.
            var appName = data.AppName;
            IconButton.onClick.AddListener(() => { InGameCellphoneSystem.instance.OnAppIconClicked(appName); });
        }
    }


    private void UpdatePages()
    {
        // Nothing is built until a pages asset with a list is assigned.
        if (PagesContainer == null || PagesContainer.PagesItems == null)
        {
            return;
        }

        // A matching child count means the icons from an earlier build are reused and just
        // refreshed; otherwise the existing children are removed and new icons are added.
        if (StaticBottomAppsParent.transform.childCount == AppPageStaticBottomAppsObj.Apps.Count)
        {
            for (var i = 0; i < AppPageStaticBottomAppsObj.Apps.Count; i++)
            {
                var child = StaticBottomAppsParent.transform.GetChild(i).gameObject;
                ApplyAppItemData(child, AppPageStaticBottomAppsObj.Apps[i]);
            }
        }
        else
        {
            for (var i = StaticBottomAppsParent.transform.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(StaticBottomAppsParent.transform.GetChild(i).gameObject);
            }

            foreach (var app in AppPageStaticBottomAppsObj.Apps)
            {
                var child = Instantiate(AppIconPrefab, StaticBottomAppsParent.transform);
                ApplyAppItemData(child, app);
            }
        }

        // check if the child count of DotsParent and PagesParent is different than data provided
        // if different, delete all children of both and recreate everything

        if (PagesParent.transform.childCount == PagesContainer.PagesItems.Count &&
            DotsParent.transform.childCount == PagesContainer.PagesItems.Count)
        {
            // On the reuse path only each page's data is reassigned. The dots and their sizes are
            // left as they are.
            for (var i = 0; i < PagesContainer.PagesItems.Count; i++)
            {
                PagesParent.transform.GetChild(i).GetComponent<PPageItemManager>().PageItems = PagesContainer.PagesItems[i];
            }

            return;
        }

        // Destroy only takes effect at the end of the frame, but the editor path runs from
        // OnValidate, outside a frame, so it has to use DestroyImmediate. In play mode the doomed
        // children are detached below, so Awake does not count them among the new dots.
        // Walked backwards, because DestroyImmediate removes the child from the list at once.
        for (var i = DotsParent.transform.childCount - 1; i >= 0; i--)
        {
            var child = DotsParent.transform.GetChild(i);
            if (Application.isPlaying)
            {
                Destroy(child.gameObject);
            }
            else
            {
                DestroyImmediate(child.gameObject);
            }
        }

        for (var i = PagesParent.transform.childCount - 1; i >= 0; i--)
        {
            var child = PagesParent.transform.GetChild(i);
            if (Application.isPlaying)
            {
                Destroy(child.gameObject);
            }
            else
            {
                DestroyImmediate(child.gameObject);
            }
        }
        DotsParent.transform.DetachChildren();
        PagesParent.transform.DetachChildren();

        DotsMgrs.Clear();

        // If we have 0 pages, hide the dots
        DotsParent.SetActive(PagesContainer.PagesItems.Count > 0);

        for (var i = 0; i < PagesContainer.PagesItems.Count; i++)
        {
            var p = Instantiate(DotPrefab, DotsParent.transform);
            DotsMgrs.Add(p.GetComponent<PPageDotPrefabMgr>());
        }

        // The first page starts selected, so its dot is the big one.
        if (DotsMgrs.Count > 0)
        {
            DotsMgrs[0].IsBigDot = true;
        }
        for (var i = 1; i < DotsMgrs.Count; i++)
        {
            DotsMgrs[i].IsBigDot = false;
        }

        foreach (var page in PagesContainer.PagesItems)
        {
            var p = Instantiate(PagePrefab, PagesParent.transform);
            p.GetComponent<PPageItemManager>().PageItems = page;
        }
    }


    public void GoToPage(int pageIndex)
    {
        // For example, with 3 pages the valid indices are 0 to 2, and 3 throws.
        if (pageIndex < 0 || pageIndex >= PagesContainer.PagesItems.Count)
        {
            throw new System.InvalidOperationException();
        }

        DotsMgrs[CurrentPage].IsBigDot = false;
        CurrentPage = pageIndex;
        DotsMgrs[CurrentPage].IsBigDot = true;

        // For example, with a page width of 400 and pageIndex 2, the target moves 800 units left
        // of its resting position over 0.25 seconds.
        var movex = PagePrefabRectTransform.rect.width;
        var destPos = SwipeTargetDefaultPosition + Vector2.left * movex * pageIndex;

        SwipeTarget.DOAnchorPos(destPos, 0.25f).SetEase(Ease.InOutSine);
    }

    public void SwipeLeft()
    {
        // Moves to the next page, sliding the content left. On the last page it does nothing.
        if (CurrentPage + 1 >= PagesContainer.PagesItems.Count)
        {
            return;
        }

        GoToPage(CurrentPage + 1);
    }

    public void SwipeRight()
    {
        // Moves back one page. On page 0 it does nothing.
        if (CurrentPage - 1 < 0)
        {
            return;
        }

        GoToPage(CurrentPage - 1);
    }


    public void ButtonClicked(string text)
    {
        Debug.Log("Clicked " + text);
    }
}
