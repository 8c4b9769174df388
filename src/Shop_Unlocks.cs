/*
 * Runs the unlocks category of the shop: an unlock-all-worlds offer, a premium offer shown on the
 * same entry, and one purchase row per world after the first. SetupCategory decides what shows
 * from the purchase flags, loads icons with Resources.Load, fills localized prices and, when no
 * rows exist yet, instantiates world rows from a template. It runs on enable and again, as a
 * refresh, when a premium, solution or unlock-all purchase is broadcast. OnDisable destroys the
 * rows and unloads the loaded textures, so the next enable rebuilds them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class Shop_Unlocks : MonoBehaviour
{
    public GameObject unlockAll;
    public GameObject removeAds;
    public GameObject unlockWorlds;
    public List<UITexture> unlockAllIcons;
    public UILabel unlockAllPriceLabel;
    public UILabel unlockAllLabel;
    public GameObject unlockAllButton;
    public UILabel removeAdsPriceLabel;
    public UITexture unlockAllAdIcon;
    public UITexture removeAdsIcon;
    public UIGrid unlockWorldsGrid;
    public Shop_Unlocks_World unlockWorldsTemplate;

    /// <summary>
    /// Optional UIGrid on this object, repositioned at the end of setup when present.
    /// </summary>
    private UIGrid grid;
    /// <summary>
    /// Row i stands for worlds[i + 1] and for product "world" + (i + 2).
    /// </summary>
    private List<Shop_Unlocks_World> worldInstances = new List<Shop_Unlocks_World>();

    void Start ()
    {
        grid = GetComponent<UIGrid>();
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);
	}

    void OnEnable()
    {
        SetupCategory(false);
    }

    void OnDisable()
    {
        try
        {
            // Remove instancedPurchase from Unlock Worlds
            for (int i = 0; i < worldInstances.Count; i++)
            {
                // Skips rows whose GameObject has already been destroyed.
                if (worldInstances[i].gameObject)
                {
                    Destroy(worldInstances[i].gameObject);
                }
            }

            // Deallocate icons for unlock all worlds
            for (int i = 0; i < unlockAllIcons.Count; i++)
            {
                // These textures were loaded by Resources.Load in SetupCategory; each is detached
                // from its widget before Resources.UnloadAsset.
                if (unlockAllIcons[i].mainTexture != null)
                {
                    Texture2D tempTexture = (Texture2D)unlockAllIcons[i].mainTexture;
                    unlockAllIcons[i].mainTexture = null;
                    Resources.UnloadAsset(tempTexture);
                }
            }

            // Deallocate icons for ads/premium
            if (unlockAllAdIcon.mainTexture != null)
            {
                Texture2D tempTexture = (Texture2D)unlockAllAdIcon.mainTexture;
                unlockAllAdIcon.mainTexture = null;
                // removeAdsIcon was given the same texture, so both widgets are cleared before it
                // is unloaded.
                removeAdsIcon.mainTexture = null;
                Resources.UnloadAsset(tempTexture);
            }

            worldInstances.Clear();
            Resources.UnloadUnusedAssets();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void OnClickUnlockAll()
    {
        if (GameManager.Instance.isConnectionVerified())
        {
            string uniqueID = TransactionManager.Instance.uniqueID + "unlockallworlds";
            TransactionManager.Instance.InitiatePurchase(uniqueID);
        }
        else
        {
            UIManager.Instance.PopIn("CheckConnection", false);
        }
    }

    public void OnClickUnlockWorld(GameObject buttonRoot)
    {
        if (GameManager.Instance.isConnectionVerified())
        {
            for (int i = 0; i < worldInstances.Count; i++)
            {
                if (worldInstances[i].gameObject == buttonRoot)
                {
                    // Row index maps to product id: row 0 gives "world2", row 1 gives "world3";
                    // the first world has no row.
                    string uniqueID = TransactionManager.Instance.uniqueID + "world" + (i + 2);
                    TransactionManager.Instance.InitiatePurchase(uniqueID);
                }
            }
        }
        else
        {
            UIManager.Instance.PopIn("CheckConnection", false);
        }
    }

    public void OnClickRemoveAds()
    {
        if (GameManager.Instance.isConnectionVerified())
        {
            string uniqueID = TransactionManager.Instance.uniqueID + "premium";
            TransactionManager.Instance.InitiatePurchase(uniqueID);
        }
        else
        {
            UIManager.Instance.PopIn("CheckConnection", false);
        }
    }

    void OnUIEvent(UIState purchaseState)
    {
        if (this == null) { return; }

        if (purchaseState == UIState.BoughtPremium || purchaseState == UIState.BoughtSolution || purchaseState == UIState.UnlockedAllWorlds)
        {
            // A refresh keeps the already loaded icons and existing rows and only updates flags,
            // labels and prices.
            SetupCategory(true);
        }
    }

    void SetupCategory(bool refresh)
    {
        try
        {
            if (GameManager.Instance && TransactionManager.Instance)
            {
                bool unlockedAllWorlds = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");
                // The premium offer appears only when premium isn't bought, the game isn't paid
                // and unlock-all isn't owned; while it shows, the per-world list is hidden.
                bool showPremiumButton = (!GameManager.Instance.premiumPurchased && !GameManager.Instance.isPaidGame && !unlockedAllWorlds);

                unlockAll.SetActive(true);
                // The separate remove-ads entry stays hidden; the premium offer is carried by the
                // unlock-all entry's ad icon and label instead.
                removeAds.SetActive(false);
                unlockWorlds.SetActive(!showPremiumButton);

                // Only load world icons once.
                if (!refresh)
                {
                    for (int i = 0; i < unlockAllIcons.Count; i++)
                    {
                        // Icon i is loaded from "WorldSprites/World" + (i + 2) + "_Icon", so i = 0
                        // loads World2_Icon.
                        unlockAllIcons[i].mainTexture = Resources.Load<Texture2D>("WorldSprites/World" + (i + 2) + "_Icon");
                    }
                }

                unlockAllAdIcon.enabled = showPremiumButton;
             
                string itemPrice = TransactionManager.GetPriceStr(TransactionManager.Instance.uniqueID + "unlockallworlds");
                if (!string.IsNullOrEmpty(itemPrice))
                {
                    unlockAllPriceLabel.text = itemPrice;
                }
                // Once unlock-all is owned the button hides, while its price label is still
                // updated.
                unlockAllButton.SetActive(!unlockedAllWorlds);

                if (showPremiumButton)
                {
                    Texture removeAdsTex = Resources.Load<Texture2D>("Textures/icon_removeads");
                    unlockAllAdIcon.mainTexture = removeAdsIcon.mainTexture = removeAdsTex;
                    itemPrice = TransactionManager.GetPriceStr(TransactionManager.Instance.uniqueID + "premium");
                    if (!string.IsNullOrEmpty(itemPrice))
                    {
                        removeAdsPriceLabel.text = itemPrice;
                    }
                    unlockAllLabel.text = Language.Get("POPUP_SHOP_UNLOCKS_UNLOCKALLADS");
                }
                else
                {
                    unlockAllLabel.text = Language.Get("POPUP_SHOP_UNLOCKS_UNLOCKALL");
                }

                // Instance world unlock buttons.
                if (unlockWorlds.activeSelf)
                {
                    var worlds = GameManager.Instance.GetWorlds();
                    // Rows are created only once per enable cycle; refresh is forced to false here
                    // so the template is hidden and the grid laid out after first creation, even
                    // during an event refresh.
                    if (worldInstances.Count == 0)
                    {
                        refresh = false;
                        // The template is activated so its clones start active, then deactivated
                        // again after layout.
                        unlockWorldsTemplate.gameObject.SetActive(true);
                        // Starts at 1 because the first world gets no purchase row: with 5 worlds,
                        // 4 rows are made.
                        for (int i = 1; i < worlds.Count; i++)
                        {
                            Shop_Unlocks_World newButton = Instantiate<Shop_Unlocks_World>(unlockWorldsTemplate);
                            newButton.transform.parent = unlockWorldsGrid.transform;
                            newButton.transform.localScale = unlockWorldsTemplate.transform.localScale;
                            worldInstances.Add(newButton);
                        }
                    }

                    for (int i = 0; i < worldInstances.Count; i++)
                    {
                        string uniqueID = TransactionManager.Instance.uniqueID + "world" + (i + 2);
                        // The buy button shows only if that world is locked and unlock-all isn't
                        // owned; the unlocked label shows exactly when the buy button doesn't.
                        worldInstances[i].purchaseButton.SetActive(!worlds[i + 1].unlocked && !unlockedAllWorlds);
                        worldInstances[i].unlockedLabel.SetActive(!worldInstances[i].purchaseButton.activeSelf);
                        worldInstances[i].purchaseId = uniqueID;
                        worldInstances[i].worldIcon.mainTexture = Resources.Load<Texture2D>("WorldSprites/World" + (i + 2) + "_Icon");
                        worldInstances[i].worldNameLabel.text = Language.Get(worlds[i + 1].worldID.ToUpper());

                        string worldPrice = TransactionManager.GetPriceStr(uniqueID);
                        if (!string.IsNullOrEmpty(worldPrice))
                        {
                            worldInstances[i].costLabel.text = worldPrice;
                        }
                    }

                    if (!refresh)
                    {
                        unlockWorldsTemplate.gameObject.SetActive(false);
                        unlockWorldsGrid.Reposition();
                    }
                }

                if (grid)
                {
                    grid.Reposition();
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is logged and the rest of setup for this call is skipped.
            Debug.LogError(e);
        }
    }
}
