using System;
using UnityEngine;
using UnityEngine.UI;

public class InGameCellphoneSystem: MonoBehaviour
{
    public static InGameCellphoneSystem instance;

    // XP Layering Order
    // Root
    //    -> GameComponents
    //    ->  Popup
    //    -> PhonePopupAlert
    //        -> PhoneRootLayer -> PCanvasGroup
    //            -> PhoneUnderlay
    //            -> PAnimationManager
    //                -> PRoot
    //            -> PNotch

    // Whole Phone Objects
    [SerializeField] private GameObject CellphoneRoot; // Changing the canvas group alpha only for this obj is the simplest way to hide/disable the whole phone minus effects

    // General System 
    // Controls the Analog Battery, Time and anything comprising the Top Bar
    [SerializeField] private InGamePhoneBatteryMgr BatteryMgr;
    [SerializeField] private PAnimationManager AnimationManager;
    [SerializeField] private PSignalManager SignalIconManager;
    [SerializeField] private PDateManager DateManager;

    // Pager
    [SerializeField] private PPageManager PageManager;

    // Nav Events
    [SerializeField] private Button WholePhoneBtn;
    [SerializeField] private Button PhoneUnderlayBtn;

    // Hooks
    public event EventHandler<string> OnPhoneAppIconClicked;
    /// <summary>
    /// Returning false from this delegate keeps the phone closed.
    /// </summary>
    public Func<bool> OnPhoneClicked; // if the value isnt set the phone opens without asking GameFunctions

    private void Awake()
    {
        if (instance == null)
        {
            // Listeners are added only on the surviving instance, so a duplicate never
            // double-registers.
            WholePhoneBtn.onClick.AddListener(OnPhoneClick);
            PhoneUnderlayBtn.onClick.AddListener(OnOutsideClick);

            instance = this;
        }
        else
        {
            // A duplicate is destroyed immediately so its Start and Update never run.
            DestroyImmediate(gameObject); return;
        }
    }

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    // Called when the app is clicked.
    public void OnAppIconClicked(string appName)
    {
        // Clicks are dropped with a warning until GameFunctions has subscribed.
        if (OnPhoneAppIconClicked == null)
        {
            Debug.LogWarning("OnPhoneAppIconClicked is not set. This could mean GameFunctions is not initialized");
            return;
        }

        // Icon clicks only count once the open animation has finished and set IsPhoneOpen.
        if (AnimationManager.IsPhoneOpen) { OnPhoneAppIconClicked?.Invoke(this, appName); }
    }

    public void OpenPhone() => AnimationManager.OpenPhone();
    public void ClosePhone() => AnimationManager.ClosePhone();

    // Called when clicked on screen outside phone
    private void OnOutsideClick()
    {
        AnimationManager.ClosePhone();
    }

    private void OnPhoneClick()
    {
        if (OnPhoneClicked == null)
        {
            AnimationManager.OpenPhone();
            return;
        }

        if (OnPhoneClicked.Invoke())
        {
            AnimationManager.OpenPhone();
        }
    }

    // For Swiping
    public void PhoneSwipeLeft()
    {
        // Paging is ignored while open or close is animating, so page moves never overlap the
        // phone transition.
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.SwipeLeft();
        }
    }

    public void PhoneSwipeRight()
    {
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.SwipeRight();
        }
    }

    public void PhoneGoToPage(int Page)
    {
        if (AnimationManager.IsPhoneOpen && !AnimationManager.IsAnimating)
        {
            PageManager.GoToPage(Page);
        }
    }
}
