/*
 * Handles the phone's navigation buttons and turns horizontal swipes, from touch or from the mouse
 * in the editor, into page changes. Every action goes through InGameCellphoneSystem.instance,
 * which ignores page changes unless the phone is open and not animating.
 */
using UnityEngine;
using UnityEngine.UI;

public class PNagivationHandler : MonoBehaviour
{

    [SerializeField] private float swipeThreshold = 50f;
    private Vector2 startTouchPos;
    private Vector2 endTouchPos;

    public PPageManager PhonePageManager;

    [SerializeField] private Button MenuButton;
    [SerializeField] private Button HomeButton;
    [SerializeField] private Button BackButton;

    private void Awake()
    {
        if (PhonePageManager is null)
        {
            // When no page manager is set, falls back to one on the same GameObject.
            PhonePageManager = GetComponent<PPageManager>();
        }

        MenuButton.onClick.AddListener(MenuBtnClick);
        HomeButton.onClick.AddListener(HomeBtnClick);
        BackButton.onClick.AddListener(BackBtnClick);

    }

    void MenuBtnClick() { }
    void HomeBtnClick() { GoToPage(0); }
    /// <summary>
    /// Back closes the whole phone rather than stepping back a page.
    /// </summary>
    void BackBtnClick() { InGameCellphoneSystem.instance.ClosePhone(); }

    void Update()
    {
        // Handle touch input
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            if (touch.phase == TouchPhase.Began)
            {
                startTouchPos = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                endTouchPos = touch.position;
                DetectSwipe();
            }
        }

        // Handle mouse input for testing in the editor; a touch is also reported as the mouse, so
        // the mouse is read only when there is no touch.
        else if (Input.GetMouseButtonDown(0))
        {
            startTouchPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            endTouchPos = Input.mousePosition;
            DetectSwipe();
        }
    }

    void DetectSwipe()
    {
        Vector2 swipeDelta = endTouchPos - startTouchPos;

        // A swipe counts only when its horizontal travel is over the threshold and larger than its
        // vertical travel. With the default of 50, a delta of (120, 30) is a right swipe, while
        // (-40, 5) and (60, 90) do nothing.
        if (Mathf.Abs(swipeDelta.x) > swipeThreshold && Mathf.Abs(swipeDelta.x) > Mathf.Abs(swipeDelta.y))
        {
            if (swipeDelta.x > 0)
            {
                OnSwipeRight();
            }
            else
            {
                OnSwipeLeft();
            }
        }
    }

    void OnSwipeLeft()
    {
        InGameCellphoneSystem.instance.PhoneSwipeLeft();
    }

    void OnSwipeRight()
    {
        InGameCellphoneSystem.instance.PhoneSwipeRight();
    }

    public void GoToPage(int Page)
    {
        InGameCellphoneSystem.instance.PhoneGoToPage(Page);
    }
}
