/*
 * Runs the in-game HUD: the level number and name, the star icons, the medal bar, a solution
 * button and hint prompts. On enable it either draws a solution that was queued for this start or
 * plays the level intro, sets up the medal bar and may show a hint every third restart. The
 * solution button's state is rebuilt on enable and whenever UI events report a solution inventory
 * or button change, and a 3 second timer shows a further hint once the solution limit is reached.
 * Escape, resuming the app and the pause button all push the pause menu.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;
public class Menu_Ingame : MonoBehaviour
{
    public UILabel levelLabel;
    public UILabel levelNameLabel;
    public Animation levelIntroAnimation;
    public GameObject solutionButton;
    public UILabel solutionAmount;
    public Animation solutionHighlight;
    public Animation medalBarAnimation;
    public MedalBar medalBar;
    public HintBubble hintBubble;
    public List<UISprite> stars;
    private Animator solutionButtonAnimator;
    private string levelStartSound = "sfx_level_start";
    private string levelRestartSound = "sfx_level_restarted";
    private float moreHelpTimer;
    private GameplayManager gameplayManager;
    private Menu menu;
    private void Start()
    {
        this.gameplayManager = GameManager.Instance.gameplayManager;
        Messenger.AddListener<UIState>("UI Event", new Callback<UIState>(this.OnUIEvent));
        this.menu = base.GetComponent<Menu>();
        // A debug setting hides the HUD by turning off every sprite and label under this menu.
        if (DebugSettings.Instance.hideIngameUI)
        {
            UISprite[] sprites = base.GetComponentsInChildren<UISprite>();
            UILabel[] labels = base.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].enabled = false;
            }
            for (int j = 0; j < labels.Length; j++)
            {
                labels[j].enabled = false;
            }
        }
    }
    /// <summary>
    /// The solution button's animator is cached in Awake, which runs before OnEnable uses it.
    /// </summary>
    private void Awake()
    {
        this.solutionButtonAnimator = this.solutionButton.GetComponent<Animator>();
    }
    private void OnEnable()
    {
        // Without a gameplay manager, as on a screen with no level running, only the intro
        // animation plays.
        if (GameManager.Instance.gameplayManager)
        {
            this.levelLabel.text = GameManager.Instance.GetCurrentLevelID();
            this.levelNameLabel.text = GameManager.Instance.GetCurrentLevelName();
            // The medal bar animates in only while the level's medal is still uncollected.
            if (!GameManager.Instance.GetMedalStatus())
            {
                this.medalBarAnimation.gameObject.SetActive(true);
                this.medalBarAnimation.Play();
            }
            else
            {
                this.medalBarAnimation.gameObject.SetActive(false);
            }
            this.moreHelpTimer = 0f;
            if (GameManager.Instance.GetLevel(GameManager.Instance.currentLevelID) != null)
            {
                int collectedStars = GameManager.Instance.GetLevel(GameManager.Instance.currentLevelID).collectedStars;
                // Always fills three star icons, so the stars list needs at least three entries;
                // for example, 2 collected stars show collected, collected, not collected.
                for (int i = 0; i < 3; i++)
                {
                    if (i < collectedStars)
                    {
                        this.stars[i].spriteName = "Icon_CollectedStar";
                    }
                    else
                    {
                        this.stars[i].spriteName = "Icon_NotCollectedStar";
                    }
                }
            }
            // A queued solution takes the place of the intro, medal setup and hint check for this
            // start.
            if (SolutionManager.Instance.showSolutionOnNextStart)
            {
                int steps = SolutionManager.Instance.showSolutionOnNextStartSteps;
                bool medalSolution = SolutionManager.Instance.showMedal;
                SolutionManager.Instance.DrawLevelSolution(steps, medalSolution);
            }
            else
            {
                this.levelIntroAnimation.Play();
                this.SetupMedal();
                int currentLevelIndex = GameManager.Instance.GetCurrentLevelIndex();
                int currentWorldIndex = GameManager.Instance.GetCurrentWorldIndex();
                // The first three levels of world 0 are intro levels and never get hints or the
                // solution button.
                bool isIntroLevel = currentWorldIndex == 0 && currentLevelIndex < 3;
                bool showingSolution = SolutionManager.Instance.showingSolution;
                bool solutionAvailable = SolutionManager.Instance.IsSolutionAvailable(false);
                if (GameManager.Instance.hasShownHintPrompt > 0 && solutionAvailable && !isIntroLevel && !showingSolution)
                {
                    int currentLevelRestarts = GameManager.Instance.currentLevelRestarts;
                    // The hint shows on restarts 2, 5, 8 and so on, and only after the hint prompt
                    // has been shown once and a solution is available.
                    if (currentLevelRestarts % 3 == 2)
                    {
                        this.hintBubble.ShowHint();
                    }
                }
            }
            this.UpdateSolutionButton();
        }
        else
        {
            this.levelIntroAnimation.Play();
        }
    }
    /// <summary>
    /// On resume (paused false) the game opens the pause menu unless a popup is already up.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!paused && !UIManager.Instance.popupActive)
        {
            this.OnClickPause();
        }
    }
    private void Update()
    {
        if (!this.menu.isInTransition() && Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.popupActive)
        {
            this.OnClickPause();
        }
        // Counts down the extra-help timer set in UpdateSolutionButton and shows the hint once
        // when it runs out.
        if (this.moreHelpTimer > 0f)
        {
            this.moreHelpTimer -= Time.deltaTime;
            if (this.moreHelpTimer <= 0f)
            {
                this.hintBubble.ShowHint();
            }
        }
    }
    /// <summary>
    /// Opens the shop on its solutions page and sends an analytics event with the current level and
    /// world index.
    /// </summary>
    public void OnClickSolution()
    {
        GameManager.Instance.shopState = Popup_Shop.ShopState.solutions;
        UIManager.Instance.PopIn("Shop", false);
        string eventName = "openedSolutionsPopup";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("levelIndex", GameManager.Instance.GetCurrentLevelIndex());
        eventData.Add("worldIndex", GameManager.Instance.GetCurrentWorldIndex());
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, eventData);
    }
    /// <summary>
    /// The gameplay manager is read again here rather than taken from Start. The intro replays from
    /// the start, and the medal bar replays only while the medal is uncollected.
    /// </summary>
    public void OnClickQuickRestart()
    {
        this.gameplayManager = GameManager.Instance.gameplayManager;
        this.gameplayManager.SetState(GameplayState.restart);
        UIManager.Instance.PushOut();
        this.levelIntroAnimation.Stop();
        this.levelIntroAnimation.Play();
        if (!GameManager.Instance.GetMedalStatus())
        {
            this.medalBarAnimation.Stop();
            this.medalBarAnimation.Play();
        }
    }
    public void OnClickPause()
    {
        UIManager.Instance.PushIn("Pause");
        MasterAudio.PauseSoundGroup("sfx_laser_loop");
    }
    /// <summary>
    /// Plays the level-start sound on the first try and the restart sound after any restart.
    /// </summary>
    public void LevelStarted()
    {
        if (GameManager.Instance.currentLevelRestarts == 0)
        {
            MasterAudio.PlaySound(this.levelStartSound, 1f, null, 0f, null, null, false, false);
        }
        else
        {
            MasterAudio.PlaySound(this.levelRestartSound, 1f, null, 0f, null, null, false, false);
        }
    }
    private void OnUIEvent(UIState purchaseState)
    {
        if (this == null)
        {
            return;
        }
        if (purchaseState == UIState.RefreshSolutionInventory || purchaseState == UIState.RefreshSolutionButton)
        {
            this.UpdateSolutionButton();
        }
    }
    /// <summary>
    /// Shows the number of solutions owned, or "+" when there are none so the button reads as a way
    /// to buy more.
    /// </summary>
    private void UpdateSolutionAmount()
    {
        int currencyBalance = (int)Unibiller.GetCurrencyBalance("solutions");
        if (!DebugSettings.Instance.hideIngameUI)
        {
            this.solutionAmount.enabled = true;
        }
        if (currencyBalance > 0)
        {
            this.solutionAmount.text = string.Empty + currencyBalance;
        }
        else
        {
            this.solutionAmount.text = "+";
        }
    }
    /// <summary>
    /// Rewind, Play, Sample and Stop put the highlight animation on its first frame and leave it
    /// stopped, clearing any earlier highlight before SetHighlight may start it again.
    /// </summary>
    private void UpdateSolutionButton()
    {
        int currentLevelIndex = GameManager.Instance.GetCurrentLevelIndex();
        int currentWorldIndex = GameManager.Instance.GetCurrentWorldIndex();
        this.solutionHighlight.Rewind();
        this.solutionHighlight.Play();
        this.solutionHighlight.Sample();
        this.solutionHighlight.Stop();
        bool reachedSolutionLimit = SolutionManager.Instance.reachedSolutionLimit;
        bool showingSolution = SolutionManager.Instance.showingSolution;
        bool solutionAvailable = SolutionManager.Instance.IsSolutionAvailable(false);
        bool isPastIntroLevels = !(currentWorldIndex == 0 && currentLevelIndex < 3);
        if (isPastIntroLevels)
        {
            this.solutionButton.SetActive(true);
            // At the solution limit the button is enabled and the extra-help hint is scheduled for
            // 3 seconds later.
            if (reachedSolutionLimit && isPastIntroLevels)
            {
                this.solutionButtonAnimator.SetBool("Enabled", true);
                this.SetHighlight();
                this.UpdateSolutionAmount();
                this.moreHelpTimer = 3f;
            }
            else if (isPastIntroLevels && !showingSolution && solutionAvailable)
            {
                this.solutionButtonAnimator.SetBool("Enabled", true);
                this.SetHighlight();
                this.UpdateSolutionAmount();
            }
            else
            {
                // Otherwise the button stays visible but is set to disabled.
                this.solutionButtonAnimator.SetBool("Enabled", false);
            }
        }
        else
        {
            this.solutionButton.SetActive(false);
        }
    }
    /// <summary>
    /// Pulses the solution button after more than two restarts on a level that still has fewer than
    /// three stars.
    /// </summary>
    private void SetHighlight()
    {
        int currentWorldIndex = GameManager.Instance.GetCurrentWorldIndex();
        int currentLevelIndex = GameManager.Instance.GetCurrentLevelIndex();
        bool starsMissing = GameManager.Instance.worlds[currentWorldIndex].levels[currentLevelIndex].collectedStars < 3;
        bool restartedOften = GameManager.Instance.currentLevelRestarts > 2;
        if (restartedOften && starsMissing)
        {
            this.solutionHighlight.Play();
        }
    }
    /// <summary>
    /// The same stored status is passed for both flags, so in game the medal is shown or hidden at
    /// once and never flagged for the collect animation.
    /// </summary>
    private void SetupMedal()
    {
        bool hasCollectedMedalBefore = GameManager.Instance.GetMedalStatus();
        this.medalBar.Setup(hasCollectedMedalBefore, hasCollectedMedalBefore);
    }
}
