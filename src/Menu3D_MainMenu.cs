/*
 * Drives the main menu. Start finds the shared BackgroundManager, subscribes to UI events and
 * hides both sign-in buttons. Update handles Escape and raises the rating prompt, both only while
 * the background sits at the MainMenu position. Escape either quits or opens a quit-confirmation
 * popup. The click handlers move the background to other screens or open the shop with a tab
 * chosen by premium status.
 */
using UnityEngine;

public class Menu3D_MainMenu : MonoBehaviour 
{
    public Animator rateAnimator;
    BackgroundManager backgroundManager;
    public GameObject removeAdsButton;
    public GameObject shopButton;
    public GameObject googlePlusSignIn;
    public GameObject googlePlusSignOut;
    private float playServiceTimer;

    void Start()
    {
        // Found by object name; Update reads it every frame.
        backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);

        if (GameManager.Instance.premiumPurchased)
        {
            removeAdsButton.SetActive(false);
            shopButton.gameObject.SetActive(true);
        }
        else
        {
            removeAdsButton.SetActive(false);
            shopButton.SetActive(true);
        }

        AdManager.HideGameObject(googlePlusSignIn);
        AdManager.HideGameObject(googlePlusSignOut);

        AdManager.GetSucPayIds();
    }

    void Update()
    {
        // Escape counts only when no popup is open, the main menu is the active position and the
        // background is not moving.
        if (Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive && backgroundManager.activePositionName == "MainMenu" &&!backgroundManager.movingToTarget)
        {
            // AdManager chooses between a confirmation popup and quitting immediately.
            if (AdManager.needGameExitPopup())
                UIManager.Instance.PopIn("ReallyQuit");
            else
                AdManager.QuitGame();
        }

        // The singleton check guards against a missing GameManager. Nothing in Update clears the
        // animator flag; only OnClickRate sets it back to false.
        if (GameManager.Instance && GameManager.Instance.ShouldShowRateInMainMenu() && backgroundManager.activePositionName == "MainMenu")
        {
            rateAnimator.SetBool("active", true);
        }
    }

    //On click methods
    public void OnClickPlay()
    {
        backgroundManager.MoveToPosition("WorldSelect");
    }

    public void OnClickShop()
    {
        // Premium owners land on the hats tab and others on the unlocks tab.
        if (GameManager.Instance.premiumPurchased)
            GameManager.Instance.shopState = Popup_Shop.ShopState.hats;
        else
            GameManager.Instance.shopState = Popup_Shop.ShopState.unlocks;

        UIManager.Instance.PopIn("Shop");
    }

    public void OnClickOptions()
    {
        backgroundManager.MoveToPosition("Options");
    }

    public void OnClickGooglePlus()
    {
        GameServiceManager.Instance.ToggleSignInStatus();
    }

    public void OnClickRemoveAds()
    {
        GameManager.Instance.shopState = Popup_Shop.ShopState.unlocks;
        UIManager.Instance.PopIn("Shop");
    }

    public void OnClickRate()
    {
        rateAnimator.SetBool("active", false);
        // The flag is set on GameManager before the Play Store review page opens.
        GameManager.Instance.hasRatedThisVersion = true;
        Prime31.EtceteraAndroid.openReviewPageInPlayStore(false);
    }

    void OnUIEvent(UIState purchaseState)
    {
        // True once this component has been destroyed, so the handler does nothing if the menu is
        // gone but still subscribed.
        if(this == null)
            return;

        if(purchaseState == UIState.BoughtPremium)
        {
            removeAdsButton.SetActive(false);

            shopButton.SetActive(true);
        }
    }
}
