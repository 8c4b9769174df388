/*
 * Runs the level end screen: on enable it reads the score and best score, records the level
 * result, sets up the medal bar, stars and medal effects, and works out the next level.
 * StartScoreCount then counts the label up in steps (star bonus, star plus time bonus, total), and
 * SwitchCountGoal picks each step's target from countScoreIndex, skipping empty bonuses. The click
 * handlers leave the screen: restart the level, go to the next level or premium offer, or return
 * to level select. Each exit hides the banner ad, moves the medal out and blocks further UI input.
 */
using System.Collections.Generic;
using UnityEngine;
public class Menu_EndScreen : MonoBehaviour
{
    public List<GameObject> stars;
    public GameObject nextLevelButton;
    public GameObject characterMedal;
    public EndscreenMedal endscreenMedal;
    public UILabel scoreLabel;
    public UILabel scoreTitleLabel;
    public HighscoreSwitcher highscoreSwitcher;
    public GameObject medalParticle;
    public GameObject removeAdsButton;
    private string nextLevelID;
    /// <summary>
    /// Set by StartScoreCount and cleared by SwitchCountGoal when it reaches the final step.
    /// </summary>
    private bool countScore;
    /// <summary>
    /// Count step: 0 star bonus, 1 time bonus, 2 final total.
    /// </summary>
    private int countScoreIndex;
    /// <summary>
    /// Counting runs only while this is below zero; a positive value is a pause between steps.
    /// </summary>
    private float countScoreDelay;
    private int countScoreCurrentScore;
    private int countScoreGoal;
    private Animation scoreTitleAnimation;
    private bool hasShownInterstitial;
    /// <summary>
    /// True only when an earlier best score exists and this run beats it.
    /// </summary>
    private bool newHighscore;
    private bool hasOldHighscore;
    private EndScreenCamera endScreenCamera;
    private Camera backgroundCamera;
    private GameplayManager.Score score;
    public MedalBar medalBar;
    private GameplayManager gameplayManager;
    private Menu menu;
    /// <summary>
    /// Localisation keys passed to Language.Get for the score title.
    /// </summary>
    private string newHighscoreID = "ENDSCREEN_NEWHIGHSCORE";
    private string totalScoreID = "ENDSCREEN_FINALSCORE";
    private string starsBonusID = "ENDSCREEN_STARBONUS";
    private string timeBonusID = "ENDSCREEN_TIMEBONUS";
    private void Start()
    {
        this.scoreTitleAnimation = this.scoreTitleLabel.GetComponent<Animation>();
        // Listens for UI events so the remove-ads button can be hidden after a premium purchase.
        Messenger.AddListener<UIState>("UI Event", new Callback<UIState>(this.OnUIEvent));
        this.menu = base.GetComponent<Menu>();
    }
    private void Update()
    {
        // Escape goes back to level select only when the menu is not moving and no popup is open.
        if (!this.menu.isInTransition() && Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive)
        {
            this.OnClickLevelSelect();
        }
        if (this.countScore)
        {
            if (this.countScoreDelay < 0f)
            {
                if (this.countScoreCurrentScore < this.countScoreGoal)
                {
                    // Counts up at 5000 points per second, rounded up; at 60 frames per second
                    // that is about 84 points a frame.
                    this.countScoreCurrentScore = Mathf.CeilToInt(Mathf.MoveTowards(this.countScoreCurrentScore, this.countScoreGoal, Time.deltaTime * 5000f));
                    this.scoreLabel.text = string.Empty + this.countScoreCurrentScore;
                }
                else
                {
                    // Once the shown number reaches the goal, the step index advances, the title
                    // animation replays and a 0.6 second pause starts; SwitchCountGoal reads the
                    // new index to pick the next target.
                    this.countScoreIndex++;
                    this.scoreTitleAnimation.Play();
                    this.countScoreDelay = 0.6f;
                }
            }
            else
            {
                this.countScoreDelay -= Time.deltaTime;
            }
        }
    }
    /// <summary>
    /// The screen is set up before the counters are reset, and the label texts start empty so
    /// nothing shows until counting begins.
    /// </summary>
    private void OnEnable()
    {
        this.SetupScreen();
        this.hasShownInterstitial = false;
        this.countScore = false;
        this.countScoreDelay = 0f;
        this.countScoreIndex = 0;
        this.countScoreCurrentScore = 0;
        this.countScoreGoal = 0;
        this.scoreLabel.text = string.Empty;
        this.scoreTitleLabel.text = string.Empty;
        this.scoreTitleLabel.transform.localScale = Vector3.one;
        AdManager.loadAd(0);
    }
    /// <summary>
    /// Shows a banner at the top, turns off the background camera while the end screen is up, and
    /// starts counting right away: the delay is set below zero before SwitchCountGoal picks the
    /// first target.
    /// </summary>
    public void StartScoreCount()
    {
        Heyzap.HZBannerShowOptions bannerOptions = new Heyzap.HZBannerShowOptions();
        bannerOptions.Position = "top";
        AdManager.Instance.ShowBanner(bannerOptions);
        if (this.backgroundCamera)
        {
            this.backgroundCamera.enabled = false;
        }
        this.countScore = true;
        this.countScoreDelay = -1f;
        this.SwitchCountGoal();
    }
    public void DeactivateIngameCamera()
    {
        this.endScreenCamera.MoveInCharacter();
    }
    /// <summary>
    /// Undoes the end screen: hides the banner, turns the background camera back on, moves medal
    /// and character out, then brings the in-game menu back and restarts play.
    /// </summary>
    public void OnClickRestart()
    {
        AdManager.Instance.HideBanner();
        if (this.backgroundCamera)
        {
            this.backgroundCamera.enabled = true;
        }
        this.endscreenMedal.MoveOut(false);
        this.endScreenCamera.MoveOutCharacter();
        UIManager.Instance.PushIn("Ingame");
        this.gameplayManager.SetState(GameplayState.restartComplete);
        UIManager.Instance.BlockAll();
    }
    public void OnClickNext()
    {
        AdManager.Instance.HideBanner();
        // The next-level value "LASTLEVEL" means there is no next level, so the player goes to
        // world select.
        if (this.nextLevelID == "LASTLEVEL")
        {
            this.endscreenMedal.MoveOut(false);
            GameManager.Instance.LoadWorldSelect();
        }
        else if (GameManager.Instance.IsLevelTimeUnlocked(this.nextLevelID))
        {
            if (!this.hasShownInterstitial && !GameManager.Instance.payingUser)
            {
                this.hasShownInterstitial = true;
            }
            if (this.backgroundCamera)
            {
                this.backgroundCamera.enabled = true;
            }
            this.endscreenMedal.MoveOut(true);
            this.endScreenCamera.RemoveCharacter();
            GameManager.Instance.LoadNextLevel(true);
            UIManager.Instance.BlockAll();
        }
        else
        {
            GameManager.Instance.unlockTimeLevelID = this.nextLevelID;
            UIManager.Instance.PopIn("GetPremium", false);
        }
    }
    public void OnClickLevelSelect()
    {
        AdManager.Instance.HideBanner();
        this.endscreenMedal.MoveOut(false);
        GameManager.Instance.LoadLevelSelect();
        UIManager.Instance.BlockAll();
    }
    public void OnClickMedalGoal()
    {
        UIManager.Instance.PopIn("MedalGoal", false);
    }
    public void OnClickRemoveAds()
    {
        if (GameManager.Instance.isConnectionVerified())
        {
            // The product ID is the transaction manager's unique prefix followed by "premium".
            string purchasableId = TransactionManager.Instance.uniqueID + "premium";
            TransactionManager.Instance.InitiatePurchase(purchasableId);
        }
        else
        {
            UIManager.Instance.PopIn("CheckConnection", false);
        }
    }
    /// <summary>
    /// Unity's overloaded equality treats a destroyed component as null, so an event that arrives
    /// after this screen is gone is ignored.
    /// </summary>
    private void OnUIEvent(UIState purchaseState)
    {
        if (this == null)
        {
            return;
        }
        if (purchaseState == UIState.BoughtPremium)
        {
            this.removeAdsButton.SetActive(false);
        }
    }
    private void SetupScreen()
    {
        if (GameManager.Instance)
        {
            if (GameManager.Instance.endScreenCamera)
            {
                this.endScreenCamera = GameManager.Instance.endScreenCamera;
            }
            if (GameManager.Instance.backgroundCamera)
            {
                this.backgroundCamera = GameManager.Instance.backgroundCamera;
            }
            // All score, medal and star setup needs the gameplay manager; without one only the
            // cameras and the next level are set up.
            if (GameManager.Instance.gameplayManager)
            {
                this.gameplayManager = GameManager.Instance.gameplayManager;
                this.score = this.gameplayManager.ReturnScore();
                int starsCollected = this.gameplayManager.starsCollected;
                // The medal status and best score are read before LevelCompleted records this run,
                // so they still describe earlier play.
                bool hasCollectedMedalBefore = GameManager.Instance.GetMedalStatus();
                bool medalCollected = this.gameplayManager.MedalCollectionCheck();
                int bestScore = 0;
                if (GameManager.Instance.GetLevel(GameManager.Instance.currentLevelID) != null)
                {
                    bestScore = GameManager.Instance.GetLevel(GameManager.Instance.currentLevelID).highScore;
                }
                // A best score of 0 counts as no earlier score. Example: best 1200 with total 1500
                // is a new high score; with total 1000 it counts as an old high score and the
                // switcher later toggles between 1200 and 1000.
                this.newHighscore = (bestScore < this.score.totalScore && bestScore != 0);
                this.hasOldHighscore = (!this.newHighscore && bestScore != 0);
                GameManager.Instance.LevelCompleted(starsCollected, this.score.totalScore, medalCollected);
                this.medalBar.Setup(medalCollected, hasCollectedMedalBefore);
                // Character medal, medal animation and particles appear only on the first
                // collection of this medal.
                if (medalCollected && !hasCollectedMedalBefore)
                {
                    this.characterMedal.SetActive(true);
                    this.endscreenMedal.MoveIn();
                    this.medalParticle.SetActive(true);
                }
                else
                {
                    this.characterMedal.SetActive(false);
                    this.medalParticle.SetActive(false);
                }
                for (int i = 0; i < this.stars.Count; i++)
                {
                    // Turns on the first starsCollected icons; with 2 stars, indices 0 and 1 are
                    // shown.
                    this.stars[i].SetActive(i <= starsCollected - 1);
                }
            }
            bool flag2 = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");
            bool flag3;
            if (!GameManager.Instance.premiumPurchased && !GameManager.Instance.isPaidGame)
            {
                flag3 = !flag2;
            }
            else
            {
                flag3 = false;
            }
            this.removeAdsButton.SetActive(false);
            this.nextLevelID = GameManager.Instance.GetNextLevel();
        }
    }
    public void ShowMedalIfCollected()
    {
        this.medalBar.ShowMedalIfCollected();
    }
    /// <summary>
    /// Sets the target for the current step and the matching title. Step 1 targets star plus time
    /// bonus so the label keeps climbing from the star bonus. A step whose bonus is zero is skipped
    /// by advancing the index and calling itself; for example, star bonus 0 and time bonus 500 go
    /// straight to a target of 500 with the time-bonus title.
    /// </summary>
    public void SwitchCountGoal()
    {
        if (this.countScoreIndex == 0)
        {
            if (this.score.starBonus != 0)
            {
                this.countScoreGoal = this.score.starBonus;
                this.scoreTitleLabel.text = Language.Get(this.starsBonusID);
            }
            else
            {
                this.countScoreIndex++;
                this.SwitchCountGoal();
            }
        }
        else if (this.countScoreIndex == 1)
        {
            if (this.score.timeBonus != 0)
            {
                this.countScoreGoal = this.score.starBonus + this.score.timeBonus;
                this.scoreTitleLabel.text = Language.Get(this.timeBonusID);
            }
            else
            {
                this.countScoreIndex++;
                this.SwitchCountGoal();
            }
        }
        else if (this.countScoreIndex == 2)
        {
            // Last step: counting stops, and the title shows new high score or final score.
            this.countScoreGoal = this.score.totalScore;
            if (this.newHighscore)
            {
                this.scoreTitleLabel.text = Language.Get(this.newHighscoreID);
            }
            else
            {
                this.scoreTitleLabel.text = Language.Get(this.totalScoreID);
            }
            if (this.score.totalScore == 0)
            {
                // A zero total is written directly, since the label would otherwise stay empty.
                this.scoreLabel.text = "0";
            }
            this.countScore = false;
            if (this.hasOldHighscore)
            {
                int bestScore = GameManager.Instance.GetLevel(GameManager.Instance.currentLevelID).highScore;
                this.highscoreSwitcher.StartToggle(bestScore, this.score.totalScore);
            }
        }
    }
}
