/*
 * Runs the hat category of the shop. On enable it takes the hat icons from CustomizationManager,
 * parents them into the grid, wires each button to OnClickSelectHat, sets each icon's locked,
 * unlocked or equipped state and selects a starting hat. The selected hat drives the info text,
 * the buy, equip and unequip buttons, and a preview model spawned on the character. Update scales
 * that preview in once both the category and popup animators are past 80% of their shown states,
 * and scales it out otherwise. Purchase results come back as a "UI Event" broadcast that refreshes
 * the states, and OnDisable destroys icons and preview so the next enable rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;

public class Shop_Hats : MonoBehaviour
{
    public GameObject buyButton;
    public GameObject equipButton;
    public GameObject unequipButton;
    public UILabel hatPriceLabel;
    public UILabel infoText;
    public UIGrid hatGrid;
    public Transform hatFollowJoint;
    public Transform characterRoot;
    /// <summary>
    /// Passed to the preview hat's ScaleIn together with the character's layer.
    /// </summary>
    public int hatSortOrder = 0;
    public Animator popupAnimator;

    /// <summary>
    /// Read every frame in Update but only fetched in Start, so Update relies on Start having run
    /// first.
    /// </summary>
    private Animator categoryAnimator;
    /// <summary>
    /// Hat whose info and buttons are shown; set by OnClickSelectHat and cleared in OnDisable.
    /// </summary>
    private Shop_Hat selectedHat;
    /// <summary>
    /// Tracked so that equipping another hat can unequip the previous icon first; set by SetupHats,
    /// SelectNextHatToBuy and the equip handlers.
    /// </summary>
    private Shop_Hat equippedHat;
    /// <summary>
    /// Preview instance of the selected hat under characterRoot; null until PlaceHat obtains an
    /// instance.
    /// </summary>
    private Hat placedHat;
    private List<Shop_Hat> hats = new List<Shop_Hat>();
    /// <summary>
    /// Read by OnClickSelectHat to place the preview immediately; OnDisable resets it to false.
    /// </summary>
    private bool categoryIsActive = false;
    
	void Start ()
    {
        // Subscribed once in Start rather than per enable, so OnUIEvent can fire while the
        // category is disabled; it only touches fields, not icons.
        Messenger.AddListener <UIState>("UI Event", OnUIEvent);
        categoryAnimator = GetComponent<Animator>();
	}

    void OnEnable()
    {
        // Without the manager instance nothing is built and hats stays empty.
        if (CustomizationManager.Instance)
        {
            UIScrollView scrollView = hatGrid.GetComponent<UIScrollView>();
            List<GameObject> hatInstances = CustomizationManager.Instance.GetAllShopIcons(CustomizationManager.CustomizationType.hat);
    
            // Setup Hat Icons
            for (int i = 0; i < hatInstances.Count; i++)
            {
                // Reparenting into the grid with unit scale and zero local position lets
                // hatGrid.Reposition lay the icons out from a known start.
                hatInstances[i].transform.parent = hatGrid.transform;
                hatInstances[i].transform.localScale = Vector3.one;
                Shop_Hat newHat = hatInstances[i].GetComponent<Shop_Hat>();
                if (newHat)
                {
                    newHat.transform.localPosition = Vector3.zero;
                    // Lets drags that start on an icon scroll the grid's scroll view.
                    newHat.uiDragScrollView.scrollView = scrollView;
                    // The delegate calls OnClickSelectHat by name, with the icon's own GameObject
                    // bound as its first parameter so the handler can tell which hat was clicked.
                    EventDelegate click = new EventDelegate(this, "OnClickSelectHat");
                    click.parameters[0].value = newHat.gameObject;
                    EventDelegate.Set(newHat.button.onClick, click);
                    hats.Add(newHat);
                }
            }

            hatGrid.Reposition();
            SetupHats();
            // Runs after SetupHats because it chooses by the states SetupHats just assigned.
            SelectNextHatToBuy();
        }
    }

    void Update()
    {
        // normalizedTime 0.8 means 80% of the current state's clip has played, so the preview only
        // appears once both panels have nearly finished opening.
        bool activeState = categoryAnimator.GetCurrentAnimatorStateInfo(0).IsName("Activated") && categoryAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f;
        bool popupState = popupAnimator.GetCurrentAnimatorStateInfo(0).IsName("Pop In") && popupAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime > 0.8f;
        if(activeState && popupState)
        {
            activeState = true;

            // Spawn Hat
            if(selectedHat && !placedHat)
            {
                // The preview is spawned on the first qualifying frame after a selection, not at
                // the moment of selection.
                PlaceHat();
            }

            // Scale in selected hat when state is activated.
            else if(placedHat && placedHat.hatAnimator.isInitialized)
            {
                // Checking the Active flag keeps ScaleIn from being retriggered on every frame.
                if(!placedHat.hatAnimator.GetBool("Active"))
                {
                    placedHat.ScaleIn();
                }
            }
        }     
        else
        {
            activeState = false;

            // Scale out selected hat when state is deactivated.
            if(placedHat)
            {
                // Called every frame while the panels are not shown, for any existing preview.
                placedHat.ScaleOut();
            }
        }
    }

    void OnDisable()
    {
        // Destroy hat instances
        for(int i = 0; i < hats.Count; i++)
        {
            // Icons came from GetAllShopIcons and are destroyed here, so each OnEnable fetches and
            // wires a fresh set.
            Destroy(hats[i].gameObject);
        }

        if (placedHat)
        {
            Destroy(placedHat.gameObject);
        }

        categoryIsActive = false;
        placedHat = null;
        selectedHat = null;
        hats.Clear();
        // Frees assets that only the destroyed icons and preview were using.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Selects the first locked hat in grid order; if none is locked, the equipped one, otherwise
    /// the first hat. Example: states [equipped, unlocked, locked] select index 2, and equippedHat
    /// is set to index 0 on the way. The loop returns at the first locked hat, so an equipped hat
    /// after it is only known from SetupHats.
    /// </summary>
    void SelectNextHatToBuy()
    {
        for(int i = 0; i < hats.Count; i++)
        {
            if(hats[i].hatState == Shop_Hat.HatState.locked)
            {
                OnClickSelectHat(hats[i].button.gameObject);
                return;
            }
            else if(hats[i].hatState == Shop_Hat.HatState.equipped)
            {
                equippedHat = hats[i];
            }
        }

        if (equippedHat)
        {
            OnClickSelectHat(equippedHat.button.gameObject);
        }
        else
        {
            OnClickSelectHat(hats[0].button.gameObject);
        }
    }

    public void OnClickBuyHat()
    {
        // The product id is TransactionManager's uniqueID prefix followed by hatId; the outcome
        // arrives later as a UI Event, not here.
        TransactionManager.Instance.InitiatePurchase(TransactionManager.Instance.uniqueID + selectedHat.hatId);
    }

    public void OnClickEquipHat()
    {
        // Unequipping the old icon first keeps at most one icon shown as equipped.
        if (equippedHat)
        {
            equippedHat.UnEquipHat();
        }
        CustomizationManager.Instance.EquipItem(selectedHat.hatId, CustomizationManager.CustomizationType.hat, true);
        selectedHat.EquipHat();
        equippedHat = selectedHat;
        SetupHatInfo();
    }

    public void OnClickUnequipHat()
    {
        CustomizationManager.Instance.UnEquipItem(CustomizationManager.CustomizationType.hat);
        selectedHat.UnEquipHat();
        equippedHat = null;
        SetupHatInfo();
    }

    /// <summary>
    /// Clicking the already selected hat returns early; otherwise the old selection is deselected
    /// and its preview removed before the matching hat becomes selectedHat, then its buttons and
    /// info are refreshed.
    /// </summary>
    public void OnClickSelectHat(GameObject hatButton)
    {
        if (selectedHat)
        {
            if (hatButton == selectedHat.gameObject) { return; }
            selectedHat.DeselectHat();
        }
        if (placedHat)
        {
            placedHat.DestroyHat();
        }

        for (int i = 0; i < hats.Count; i++ )
        {
            if(hats[i].gameObject == hatButton)
            {
                selectedHat = hats[i];
            }
        }
        
        if(categoryIsActive)
        {
            PlaceHat();
        }

        selectedHat.SelectHat();
        SetupHatInfo();
    }

    void PlaceHat()
    {
        // Only when CustomizationManager returns an instance is it parented under characterRoot
        // and scaled in, following hatFollowJoint on the character's layer.
        GameObject hatInstance = CustomizationManager.Instance.GetItemInstance(selectedHat.hatId, CustomizationManager.CustomizationType.hat);
        if(hatInstance)
        {
            placedHat = hatInstance.GetComponent<Hat>();
            placedHat.transform.parent = characterRoot;
            placedHat.transform.localScale = Vector3.one;
            placedHat.ScaleIn(hatFollowJoint, characterRoot.gameObject.layer, hatSortOrder);
        }
    }

    void OnUIEvent(UIState purchaseState)
    {
        // Unity's overloaded == makes a destroyed component compare equal to null, so a broadcast
        // arriving after destruction is ignored.
        if (this == null) { return; }

        if (purchaseState == UIState.BoughtCustomizationItem)
        {
            // States are recomputed before the info panel because SetupHatInfo reads
            // selectedHat.hatState.
            SetupHats();
            SetupHatInfo();
        }
    }

    void SetupHatInfo()
    {
        string info = string.Empty;
        if(selectedHat.hatState == Shop_Hat.HatState.locked)
        {
            // Fetch the unlock id from the instance.
            CustomizationManager.CustomizationItem item = CustomizationManager.Instance.GetItem(selectedHat.hatId, CustomizationManager.CustomizationType.hat);
            // Locked hats say how to unlock them: season items name the season given by
            // item.unlockId, other items name the world with that id, localized by its upper-cased
            // worldID.
            if (item.seasonItem)
            {
                info = Language.Get("POPUP_SHOP_HAT_SEASONTOUNLOCK").Replace("<SEASON>", SeasonManager.Instance.GetLocalizedSeasonName(item.unlockId));
            }
            else
            {
                string worldName = Language.Get(GameManager.Instance.GetWorld(item.unlockId).worldID.ToUpper());
                info = Language.Get("POPUP_SHOP_HAT_DOTOUNLOCK").Replace("<WORLD>", worldName);
            }
        }
        else
        {
            info = Language.Get("POPUP_SHOP_HAT_UNLOCKED");
        }

        infoText.text = info;
        // Exactly one button shows: locked gives buy, unlocked gives equip, equipped gives
        // unequip.
        buyButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.locked);
        equipButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.unlocked);
        unequipButton.SetActive(selectedHat.hatState == Shop_Hat.HatState.equipped);

        if (selectedHat.hatState == Shop_Hat.HatState.locked)
        {
            string itemPrice = TransactionManager.GetPriceStr(TransactionManager.Instance.uniqueID + selectedHat.hatId);
            // An empty price string leaves the label's previous text in place.
            if (!string.IsNullOrEmpty(itemPrice))
            {
                hatPriceLabel.text = itemPrice;
            }
        }
    }

    /// <summary>
    /// Equipped takes priority over unlocked; each equipped icon is stored in equippedHat, so if
    /// several report equipped the last one in grid order wins.
    /// </summary>
    void SetupHats()
    {
        for(int i = 0; i < hats.Count; i++)
        {
            bool unlocked = CustomizationManager.Instance.IsItemUnlocked(hats[i].hatId, CustomizationManager.CustomizationType.hat);
            bool equipped = CustomizationManager.Instance.IsItemEquipped (hats[i].hatId, CustomizationManager.CustomizationType.hat);

            if (equipped)
            {
                hats[i].EquipHat();
                equippedHat = hats[i];
            }
            else if (unlocked)
            {
                hats[i].UnlockHat();
            }
            else
            {
                hats[i].LockHat();
            }
        }
    }
}
