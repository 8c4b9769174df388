/*
 * Builds and runs the world carousel. Start clones one card and one page dot per GameManager
 * world, fills each card and removes the templates. The first LateUpdate that finds a GameManager
 * lays out both grids and jumps to the newly unlocked world or the last one played. After that,
 * every LateUpdate makes the card nearest the scroll center the currentWorld and updates dots and
 * arrows. It plays the title animation while selectedWorld, the world whose title is shown,
 * differs from currentWorld. UI events redraw cards after purchases or a progress reset. Play
 * stores the chosen world, refreshes the level list and slides to level select.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menu3D_WorldSelect : MonoBehaviour
{
    public UILabel worldName;
    public UILabel collectedStarsLabel;
    public UILabel collectedMedalsLabel;
    public GameObject unlockAllButton;
    public GameObject shopButton;

    public GameObject worldPrefab;
    public GameObject socialPrefab;
    public GameObject dotPrefab;

    public Animator nextWorldButton;
    public Animator previousWorldButton;

    public UIGrid scrollViewGrid;
    public UIGrid dotGrid;
    public DotOffset dotOffset;
    public UICenterOnChild centerOnChild;

    public UILabel unlockAllLabel;

    public string facebookUrl;
    public string twitterUrl;
    public string instagramUrl;
    public string youtubeUrl;

    /// <summary>
    /// Panel on the centering object; SetStartWorld moves its clip offset together with the
    /// centering transform to jump to a card without scrolling.
    /// </summary>
    UIPanel draggablePanel;

    /// <summary>
    /// Index of the card nearest the center, or the one chosen with the arrows.
    /// </summary>
    int currentWorld;
    /// <summary>
    /// Index whose title is shown; only SetStartWorld and SwitchWorldTitle update it.
    /// </summary>
    int selectedWorld;

    Animation worldNameAnimation;

    public Menu3D_LevelSelect levelSelect;

    /// <summary>
    /// Stays false until the first LateUpdate with a GameManager has done the one-time layout and
    /// start position.
    /// </summary>
    bool initialized;

    BackgroundManager backgroundManager;

    /// <summary>
    /// Index-aligned with GameManager's world list: card i and dot i belong to world i.
    /// </summary>
    List<WorldInfo> worlds = new List<WorldInfo>();
    List<Animator> dots = new List<Animator>();
    
    void Start()
    {
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);

        backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
        worldNameAnimation = worldName.GetComponent<Animation>();

        draggablePanel = centerOnChild.GetComponent<UIPanel>();

        int worldCount;
        if(GameManager.Instance)
            worldCount = GameManager.Instance.worlds.Count;
        else
        {
            // Without a GameManager, Start falls back to three cards.
            worldCount = 3;
            Debug.Log("Couldn't find Game Manager");
        }

        bool isSocial = false;

        int socialIndex = 1;
        string worldNamePrefix = "world";

        for (int i = 0; i < worldCount; i++)
        {
            GameObject worldButton;

            if(!isSocial)
            {
                worldButton = Instantiate(worldPrefab);
            }
            else
            {
                worldButton = Instantiate(socialPrefab);
            }


            // Clones share the template's parent, so they land in the same container the template
            // was in.
            worldButton.transform.parent = worldPrefab.transform.parent;
            worldButton.transform.localPosition = Vector3.zero;
            worldButton.transform.localScale = Vector3.one;
            // Names are 1-based: index 0 becomes world1 and its dot dot1.
            worldButton.name = worldNamePrefix + (i + socialIndex);


            WorldInfo worldInfo = worldButton.GetComponent<WorldInfo>();
            worlds.Add(worldInfo);

            // RefreshWorld indexes worlds, so the card must be added to the list before this call.
            RefreshWorld(i);

            GameObject dotButton = Instantiate(dotPrefab);
            dotButton.transform.parent = dotPrefab.transform.parent;
            dotButton.transform.localPosition = Vector3.zero;
            dotButton.transform.localScale = Vector3.one;
            dotButton.name = "dot" + (i + socialIndex);

            Animator dotInfo = dotButton.GetComponent<Animator>();
            dots.Add(dotInfo);
        }

        // Templates are removed after cloning so they are not laid out as extra cards.
        Destroy(worldPrefab);
        Destroy(dotPrefab);
        Destroy(socialPrefab);

        CheckIfAllWorldsUnlocked();

        // Game-wide totals, unlike the per-world counts on the level-select screen.
        collectedStarsLabel.text = GameManager.Instance.GetStarsCollected() + "/" + GameManager.Instance.GetTotalStars();
        collectedMedalsLabel.text = GameManager.Instance.GetMedalsCollected() + "/" + GameManager.Instance.GetTotalMedals();
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive && backgroundManager.activePositionName == "WorldSelect" && !backgroundManager.movingToTarget)
            OnClickBack();
    }

    void LateUpdate()
    {
        if(!initialized && GameManager.Instance)
        {
            scrollViewGrid.Reposition();
            dotGrid.Reposition();
            dotOffset.SetOffsets();

            // A freshly unlocked world wins over the last one played, and the flag is cleared so
            // the jump happens only once.
            if(GameManager.Instance.worldUnlocked == true)
            {
                SetStartWorld(GameManager.Instance.GetLastUnlockedWorld());
                GameManager.Instance.worldUnlocked = false;
            }
            else
                SetStartWorld(GameManager.Instance.lastPlayedWorld);

            initialized = true;
        }

        //Find the world closest to center and set the current world to that
        float lowestValue = 5000;

        // The search starts at 5000; if no card is closer than that, index 0 is chosen.
        int closestWorldIndex = 0;
        for (int i = 0; i < worlds.Count; i++)
        {
            float currentValue = Vector2.Distance(worlds[i].transform.position, centerOnChild.transform.parent.position);
            // While the title still lags, the current card's distance is scaled by 1.5 so a
            // neighbour can take over sooner. For example, current at 0.4 becomes 0.6 and a
            // neighbour at 0.5 wins.
            if(i == currentWorld && selectedWorld != i)
                currentValue *= 1.5f;

            if(currentValue < lowestValue)
            {
                lowestValue = currentValue;
                closestWorldIndex = i;
            }
        }

        // Dots and arrows update only on change, without recentering, since the player's drag is
        // already moving the view.
        if(closestWorldIndex != currentWorld)
        {
            currentWorld = closestWorldIndex;
            RefreshDotAndButtons(false);
        }

        //Check if we've changed selected world
        if(selectedWorld != currentWorld)
        {
            // Runs every frame until SwitchWorldTitle sets selectedWorld to currentWorld.
            worldNameAnimation.Play();
        }
    }

    /// <summary>
    /// A language switch rewrites the title and the unlock-all label in the new language.
    /// </summary>
    public void ChangedLanguage(LanguageCode code)
    {
        SwitchWorldTitle();
        CheckIfAllWorldsUnlocked();
    }

    void OnUIEvent(UIState purchaseState)
    {
        if(this == null)
            return;

        // Purchases and refresh requests redraw every card from GameManager, then the title and
        // unlock buttons.
        if(purchaseState == UIState.UnlockedAllWorlds || purchaseState == UIState.RefreshWorldSelect)
        {
            for (int i = 0; i < worlds.Count; i++)
            {
                RefreshWorld(i);
                SwitchWorldTitle();

                CheckIfAllWorldsUnlocked();
            }
        }
        else if(purchaseState == UIState.ClearProgress)
        {
            // Progress reset: only world 0 stays unlocked, each world's star count drops to 0, and
            // the star total is reset before the card is redrawn.
            for (int i = 0; i < worlds.Count; i++)
            {
                GameManager.World world = GameManager.Instance.GetWorld(i);
                GameManager.Instance.ResetStarsCollected();
                world.unlocked = i == 0;
                world.collectedStars = 0;

                RefreshWorld(i);
                SwitchWorldTitle();

                CheckIfAllWorldsUnlocked();
            }
        }
        else if(purchaseState == UIState.BoughtPremium)
        {
            SwitchWorldTitle();
        }
    }

    /// <summary>
    /// Shows the unlock-all button while any world is locked and the shop button once all are
    /// unlocked. The label text depends on premium status.
    /// </summary>
    void CheckIfAllWorldsUnlocked()
    {
        bool allWorldsUnlocked = true;

        for (int i = 0; i < GameManager.Instance.worlds.Count; i++)
        {
            if(!GameManager.Instance.worlds[i].unlocked)
                allWorldsUnlocked = false;
        }

        unlockAllButton.SetActive(!allWorldsUnlocked);
        shopButton.SetActive(allWorldsUnlocked);


        if(!GameManager.Instance.premiumPurchased)
            unlockAllLabel.text = Language.Get("BUTTON_UNLOCKALLANDADS");
        else
            unlockAllLabel.text = Language.Get("BUTTON_UNLOCKALL");
    }

    /// <summary>
    /// Uses the game-wide star count: each card compares all collected stars with that world's
    /// starsToUnlock.
    /// </summary>
    void RefreshWorld(int worldIndex)
    {
        int collectedStars = GameManager.Instance.GetStarsCollected();
        GameManager.World world = GameManager.Instance.GetWorld(worldIndex);
        worlds[worldIndex].lockedRoot.SetActive(!world.unlocked);
        worlds[worldIndex].playButton.SetActive(world.unlocked);

        //Use the correct sprite for the current quality
        string quality = QualityManager.Instance.quality;
        // Built from the 1-based world number and the quality suffix; index 0 with quality X gives
        // WorldSprites/world1X.
        worlds[worldIndex].iconTextureName = "WorldSprites/world" + (worldIndex + 1) + quality;

        //Darken the world if its locked
        float targetAlpha = 1;
        if(!world.unlocked)
            targetAlpha = 0.3f;
        worlds[worldIndex].icon.alpha = targetAlpha;

        worlds[worldIndex].starsNeeded.text = collectedStars + "/" + world.starsToUnlock;
        // InverseLerp clamps to 0..1: 12 of 30 gives 0.4, 30 or more gives 1, and a requirement of
        // 0 gives 0.
        worlds[worldIndex].worldProgress = Mathf.InverseLerp(0, world.starsToUnlock, collectedStars);

        // Unity's bool conversion on a GameObject skips the badge when a card has none assigned or
        // it has been destroyed.
        if(worlds[worldIndex].allStarsCollected)
        {
            if(world.totalStars == world.collectedStars)
                worlds[worldIndex].allStarsCollected.SetActive(true);
            else
                worlds[worldIndex].allStarsCollected.SetActive(false);
        }

        if(worlds[worldIndex].allMedalsCollected)
        {
            if(world.totalMedals == world.collectedMedals)
                worlds[worldIndex].allMedalsCollected.SetActive(true);
            else
                worlds[worldIndex].allMedalsCollected.SetActive(false);
        }
    }

    /// <summary>
    /// Jumps without animation. Moving the centering object by the card's negative local position
    /// and setting the clip offset to the card's position puts the card in view at once.
    /// selectedWorld is matched so no title animation starts.
    /// </summary>
    void SetStartWorld(int worldIndex)
    {
        currentWorld = worldIndex;
        selectedWorld = currentWorld;

        for (int i = 0; i < dots.Count; i++)
            dots[i].SetBool("active", i == currentWorld);

        // Next is enabled except on the last card, and previous except on the first.
        nextWorldButton.SetBool("Enabled", currentWorld < worlds.Count - 1);
        previousWorldButton.SetBool("Enabled", currentWorld > 0);

        centerOnChild.transform.localPosition = -worlds[currentWorld].transform.localPosition;
        draggablePanel.clipOffset = worlds[currentWorld].transform.localPosition;
    }

    void RefreshDotAndButtons(bool center)
    {
        for (int i = 0; i < dots.Count; i++)
            dots[i].SetBool("active", i == currentWorld);

        nextWorldButton.SetBool("Enabled", currentWorld < worlds.Count - 1);
        previousWorldButton.SetBool("Enabled", currentWorld > 0);

        // Arrow clicks pass true to scroll to the card; LateUpdate passes false because dragging
        // already moved the view.
        if(center)
            centerOnChild.CenterOn(worlds[currentWorld].transform);
    }

    public void SwitchWorldTitle()
    {
        // Syncing here ends the per-frame title animation started in LateUpdate.
        selectedWorld = currentWorld;

        // The card at index worlds.Count - 1 gets an empty title.
        if(currentWorld < worlds.Count - 1)
        {
            GameManager.World world = GameManager.Instance.GetWorld(currentWorld);
            int collectedStars = GameManager.Instance.GetStarsCollected();

            int worldNumber = world.worldIndex + 1;

            if(world.unlocked)
            {
                // ZH drops the space after the number, giving "2.Name" instead of "2. Name".
                if(Language.CurrentLanguage() == LanguageCode.ZH)
                    worldName.text =  worldNumber + "." + Language.Get(world.worldID.ToUpper());
                else
                    worldName.text =  worldNumber + ". " + Language.Get(world.worldID.ToUpper());
            }
            else
            {
                worldName.text = Language.Get("OTHER_COLLECTTOUNLOCK");
                // Replaces the <AMOUNT> token with the stars still needed: 30 required and 12
                // collected gives 18.
                worldName.text = worldName.text.Replace("<AMOUNT>", (world.starsToUnlock - collectedStars).ToString());
            }
        }
        else
        {
            worldName.text = string.Empty;
        }
    }

    //Navigation
    public void OnClickNextWorld()
    {
        if(currentWorld < worlds.Count - 1)
        {
            currentWorld++;
            RefreshDotAndButtons(true);
        }
    }

    public void OnClickPreviousWorld()
    {
        if(currentWorld > 0)
        {
            currentWorld--;
            RefreshDotAndButtons(true);
        }
    }

    public void OnClickPlay()
    {
        // A null world means no entry exists at this index, and the click does nothing.
        if(GameManager.Instance.GetWorld(currentWorld) != null)
        {
            string worldId = GameManager.Instance.GetWorld(currentWorld).worldID;

            GameManager.Instance.currentWorldID = worldId;
            // The level list is filled before the move so the buttons are ready when the screen
            // arrives.
            levelSelect.RefreshLevelList();

            //Block all the UI elements
            UIManager.Instance.BlockAll();

            backgroundManager.MoveToPosition("LevelSelect");
        }
    }

    public void OnClickUnlockNow()
    {
        if(GameManager.Instance.isConnectionVerified() == true)
        {
            // Store ID: the TransactionManager prefix plus "world" and the 1-based number, so the
            // third card yields prefix + "world3".
            string iapID = TransactionManager.Instance.uniqueID + "world" + (currentWorld + 1);
            TransactionManager.Instance.InitiatePurchase(iapID);
        }
        else
            UIManager.Instance.PopIn("CheckConnection");
    }

    public void OnClickUnlockAll()
    {
        if(GameManager.Instance.isConnectionVerified() == true)
        {
            string iapID = TransactionManager.Instance.uniqueID + "unlockallworlds";
            TransactionManager.Instance.InitiatePurchase(iapID);
        }
        else
            UIManager.Instance.PopIn("CheckConnection");
    }

    public void OnClickShop()
    {
        GameManager.Instance.shopState = Popup_Shop.ShopState.hats;
        UIManager.Instance.PopIn("Shop");
    }

    public void OnClickBack()
    {
        backgroundManager.MoveToPosition("MainMenu");
    }

    public void OnClickFacebook()
    {
        Application.OpenURL(facebookUrl);
    }

    public void OnClickTwitter()
    {
        Application.OpenURL(twitterUrl);
    }

    public void OnClickInstagram()
    {
        Application.OpenURL(instagramUrl);
    }

    public void OnClickYoutube()
    {
        Application.OpenURL(youtubeUrl);
    }
}
