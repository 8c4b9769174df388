/*
 * Builds the level-select screen. Start clones the regular and bonus button templates into two
 * grids (15 and 5 buttons). It collects every button's star sprites into one starTweens list,
 * destroys the templates, and fills the buttons from the current world. RefreshLevelList maps that
 * world's level list onto the buttons, regular levels first and bonus levels after them, and hides
 * spare buttons. Update runs a star shimmer while the background sits at the level-select
 * position. OnClickLevel turns a tap into loading the level, a premium popup or a medal popup.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Menu3D_LevelSelect : MonoBehaviour
{
    public UIGrid regularLevelGrid;
    public GameObject regularLevelButton;
    /// <summary>
    /// Filled once in Start, in grid order; RefreshLevelList pairs button i with world level i, so
    /// a world with more than 15 regular levels shows only the first 15.
    /// </summary>
    List<Button_LevelLoad> regularButtons = new List<Button_LevelLoad>();

    public UIGrid bonusLevelGrid;
    public GameObject bonusLevelButton;
    /// <summary>
    /// Bonus button b shows world level b plus the regular level count.
    /// </summary>
    List<Button_LevelLoad> bonusButtons = new List<Button_LevelLoad>();

    /// <summary>
    /// Set in RefreshLevelList as the world's level count minus its bonus count; it is also the
    /// index in world.levels where bonus levels begin.
    /// </summary>
    int regularLevelNumber;
    int bonusLevelNumber;
    BackgroundManager backgroundManager;
    Popup_CollectMedalToUnlock collectMedalPopup;
    /// <summary>
    /// Index into starTweens of the next star to pulse; it wraps to 0 after the whole list has been
    /// visited.
    /// </summary>
    int currentStarTween;

    /// <summary>
    /// Holds the stars of every regular button, then every bonus button, in creation order. The
    /// sweep therefore crosses the whole screen and also visits stars on buttons that are currently
    /// hidden.
    /// </summary>
    public List<StarTween> starTweens = new List<StarTween>();

    public GameObject removeAdsButton;
    public GameObject shopButton;

    public UILabel medalsCollectedLabel;
    public UILabel starsCollectedLabel;

    string levelSelectPositionID = "LevelSelect";
    string collectedStarSprite = "Icon_CollectedStar";
    string levelLockedSound = "sfx_level_locked";

    /// <summary>
    /// Seconds until the next shimmer step: 3 between full sweeps, 0.05 between stars.
    /// </summary>
    float delayBetweenPlay = 3;

    void Update()
    {
        // Escape counts as back only when no popup is open, this screen is the active background
        // position and the background is not moving, so a press during a slide is ignored.
        if(Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive && backgroundManager.activePositionName == levelSelectPositionID && !backgroundManager.movingToTarget)
            OnClickBack();

        // The shimmer timer only advances while this screen is the active position, so it freezes
        // elsewhere.
        if(backgroundManager.activePositionName == levelSelectPositionID)
        {
            if(delayBetweenPlay > 0)
                delayBetweenPlay -= Time.deltaTime;
            else
            {
                // One star per step. For example, with 20 buttons of 3 stars each, a sweep is 60
                // steps × 0.05 s = 3 s, followed by a 3 s rest.
                if(currentStarTween < starTweens.Count)
                {
                    // Only stars showing the collected sprite pulse, but uncollected ones still
                    // use their 0.05 s slot, so the sweep length does not depend on progress.
                    if(starTweens[currentStarTween].sprite.spriteName == collectedStarSprite)
                    {
                        // Rewinding before PlayForward restarts the scale tween from its first
                        // frame even if it has already finished.
                        starTweens[currentStarTween].tweenScale.ResetToBeginning();
                        starTweens[currentStarTween].tweenScale.PlayForward();
                    }

                    delayBetweenPlay = 0.05f;
                    currentStarTween ++;
                }
                else
                {
                    delayBetweenPlay = 3;
                    currentStarTween = 0;
                }
            }
        }
    }

    void Start()
    {
        // Found by object name; GetComponent on a missing object throws here, and every later
        // Update reads this field.
        backgroundManager = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();

        // Subscribes to the shared UI event channel so a premium purchase can update the buttons;
        // OnUIEvent checks for a destroyed receiver.
        Messenger.AddListener<UIState>("UI Event", OnUIEvent);

        bool hasUnlockAll = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");

        removeAdsButton.SetActive(false);
        shopButton.SetActive(true);

        // Fixed pool of 15 regular buttons; later worlds reuse the pool by showing and hiding
        // buttons rather than creating new ones.
        for (int c = 0; c < 15; c++)
        {
            GameObject buttonObject = Instantiate(regularLevelButton);
            // After reparenting, the local scale and position are reset so each clone sits in grid
            // space at unit scale until the grid repositions it.
            buttonObject.transform.parent = regularLevelGrid.transform;
            buttonObject.transform.localScale = Vector3.one;
            buttonObject.transform.localPosition = Vector3.zero;
            Button_LevelLoad button = buttonObject.GetComponent<Button_LevelLoad>();

            //Setup level Stars tween
            for (int i = 0; i < button.stars.Count; i++)
            {
                StarTween tween = new StarTween();
                // Each star object must carry a TweenScale, because Update calls it without a null
                // check.
                tween.tweenScale = button.stars[i].GetComponent<TweenScale>();
                tween.sprite = button.stars[i];
                starTweens.Add(tween);
            }

            regularButtons.Add(button);
        }

        // Five bonus buttons, set up the same way as the regular ones.
        for (int i = 0; i < 5; i++)
        {
            GameObject buttonObject = Instantiate(bonusLevelButton);
            buttonObject.transform.parent = bonusLevelGrid.transform;
            buttonObject.transform.localScale = Vector3.one;
            buttonObject.transform.localPosition = Vector3.zero;
            Button_LevelLoad button = buttonObject.GetComponent<Button_LevelLoad>();

            //Setup level Stars tween
            for (int s = 0; s < button.stars.Count; s++)
            {
                StarTween tween = new StarTween();
                tween.tweenScale = button.stars[s].GetComponent<TweenScale>();
                tween.sprite = button.stars[s];
                starTweens.Add(tween);
            }

            bonusButtons.Add(button);
        }

        // The templates are removed after cloning; from here on these fields refer to destroyed
        // objects and must not be instantiated again.
        Destroy(regularLevelButton);
        Destroy(bonusLevelButton);

        RefreshLevelList();
    }

    /// <summary>
    /// Writes the current world's level state into the buttons and labels. It is called from Start
    /// and from the world-select Play button before this screen slides in.
    /// </summary>
    public void RefreshLevelList()
    {
        GameManager.World world = GameManager.Instance.GetWorld();
        // With no current world, the buttons and labels keep whatever they showed before.
        if(world == null)
            return;

        // world.levels holds regular levels first and bonus levels last. For example, 18 levels
        // with 3 bonus gives regular indices 0–14 and bonus indices 15–17.
        regularLevelNumber = world.levels.Count - world.bonusLevelCount;
        bonusLevelNumber = world.bonusLevelCount;

        for (int i = 0; i < regularButtons.Count; i++)
        {
            if(i < regularLevelNumber)
            {
                string number = world.levels[i].levelNumber;
                string levelName = world.levels[i].levelID;
                bool unlocked = world.levels[i].unlocked;
                bool hasMedal = world.levels[i].medal.hasMedal;
                bool medalCollected = world.levels[i].medalCollected;
                int collectedStars = world.levels[i].collectedStars;
                regularButtons[i].gameObject.SetActive(true);

                DateTime timeStamp = world.levels[i].unlockTimeStamp;
                // Regular levels have no medal requirement, so null goes in that parameter.
                regularButtons[i].SetupButton(unlocked, collectedStars, hasMedal, medalCollected, number, levelName, null, timeStamp);
            }
            else
            {
                regularButtons[i].gameObject.SetActive(false);
            }
        }

        for (int b = 0; b < bonusButtons.Count; b++)
        {
            if(b < bonusLevelNumber)
            {
                // With 15 regular levels, bonus button 0 reads world.levels[15].
                int index = b + regularLevelNumber;

                string number = world.levels[index].levelNumber;
                string levelName = world.levels[index].levelID;
                bool unlocked = world.levels[index].unlocked;
                bool hasMedal = world.levels[index].medal.hasMedal;
                bool medalCollected = world.levels[index].medalCollected;
                int collectedStars = world.levels[index].collectedStars;
                int medalsNeededToUnlock = world.levels[index].medalsNeededToUnlock;

                bonusButtons[b].gameObject.SetActive(true);
                
                DateTime timeStamp = world.levels[index].unlockTimeStamp;
                bonusButtons[b].SetupButton(unlocked, collectedStars, hasMedal, medalCollected, number, levelName, medalsNeededToUnlock, timeStamp);
            }
            else
            {
                bonusButtons[b].gameObject.SetActive(false);
            }
        }

        // Buttons were just shown or hidden, so both grids are laid out again at once.
        regularLevelGrid.repositionNow = true;
        regularLevelGrid.Reposition();

        bonusLevelGrid.repositionNow = true;
        bonusLevelGrid.Reposition();

        // Counts come from the world object, so these labels show this world's totals rather than
        // game-wide ones.
        starsCollectedLabel.text = world.collectedStars + "/" + world.totalStars;
        medalsCollectedLabel.text = world.collectedMedals + "/" + world.totalMedals;
    }

    public void OnClickLevel(string levelID)
    {
        if(GameManager.Instance.IsLevelUnlocked(levelID))
        {
            // An unlocked level can still be time-gated; a gated one stores its ID in
            // unlockTimeLevelID and opens GetPremium instead of loading.
            if(GameManager.Instance.IsLevelTimeUnlocked(levelID))
            {
                // The ID is stored on GameManager first because LoadLevel takes no argument.
                GameManager.Instance.currentLevelID = levelID;
                GameManager.Instance.LoadLevel();
            }
            else
            {
                GameManager.Instance.unlockTimeLevelID = levelID;
                UIManager.Instance.PopIn("GetPremium");
            }
        }
        else
        {
            // Medals still missing: a requirement of 10 with 7 collected stores 3 before the
            // CollectMedalToUnlock popup opens.
            GameManager.Instance.bonusLevelClickedStarsNeeded = GameManager.Instance.GetLevel(levelID).medalsNeededToUnlock - GameManager.Instance.GetMedalsCollected();
            UIManager.Instance.PopIn("CollectMedalToUnlock");
            DarkTonic.MasterAudio.MasterAudio.PlaySound(levelLockedSound);
        }
    }

    public void OnClickBack()
    {
        backgroundManager.MoveToPosition("WorldSelect");
    }

    /// <summary>
    /// Opens the shop on its unlocks tab, the same as OnClickShop.
    /// </summary>
    public void OnClickRemoveAds()
    {
        GameManager.Instance.shopState = Popup_Shop.ShopState.unlocks;
        UIManager.Instance.PopIn("Shop");
    }

    public void OnClickShop()
    {
        GameManager.Instance.shopState = Popup_Shop.ShopState.unlocks;
        UIManager.Instance.PopIn("Shop");
    }

    /// <summary>
    /// Unity's overloaded == treats a destroyed component as null, so a broadcast after this screen
    /// is gone returns here without touching destroyed buttons.
    /// </summary>
    void OnUIEvent(UIState purchaseState)
    {
        if(this == null)
            return;

        if(purchaseState == UIState.BoughtPremium)
        {
            removeAdsButton.SetActive(false);

            shopButton.SetActive(true);
        }
    }

    /// <summary>
    /// Serializable so the public list can be serialized by Unity. Pairs a star's sprite, whose
    /// name marks it as collected, with its scale tween.
    /// </summary>
    [Serializable]
    public class StarTween
    {
        public TweenScale tweenScale;
        public UISprite sprite;
    }
}
