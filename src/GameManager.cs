/*
 * Holds the game's progress, settings and purchase flags in one scene-level singleton, and
 * persists them with ES2 under "settings", "purchases" and per-world and per-level keys. Awake
 * restores the flat settings through property setters, and each persisting setter writes its value
 * back at once. Start then builds IDs and totals for the inspector-configured worlds, loads their
 * saved progress and unlocks whatever the stars and medals allow. At runtime, the gameplay and UI
 * code sets currentWorldID and currentLevelID. Lookups, LevelCompleted and the solution methods
 * search the worlds list by these IDs. Unlocks run through UnlockWorld and UnlockLevel, which save
 * their own state.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class GameManager : MonoBehaviour {

    private static GameManager instance;
    /// <summary>
    /// Assigned in Awake, so other components can only use it from Awake onward, and only if their
    /// Awake runs after this one.
    /// </summary>
    public static GameManager Instance { get { return instance; } private set { instance = value; } }

    /// <summary>
    /// Compared with the saved currentGameVersion in Awake. A larger value here, e.g. 1.1 against a
    /// stored 1.0, is treated as an update and triggers GameWasUpdated.
    /// </summary>
    public float versionNumber = 1.1f;

    //Gamemanager owns all information in MDT


    private bool m_worldUnlocked;
    private bool m_uploadAllScores;
    /// <summary>
    /// x is compared with a zero-based world index and y with a zero-based level index in
    /// UnlockLevel. With (1,4), only the second world onward and its fifth level onward pass.
    /// </summary>
    public Vector2 showRatePopupAtLevel = new Vector2(1,4);
    public bool worldUnlocked { get { return m_worldUnlocked;} set
        {
            m_worldUnlocked = value;
        }
    }
    public bool uploadAllScores { get { return m_uploadAllScores;}
        set
        {
            m_uploadAllScores = value;
        }
    }

    private int m_bonusLevelClickedStarsNeeded;
    public int bonusLevelClickedStarsNeeded { get { return m_bonusLevelClickedStarsNeeded; } set { m_bonusLevelClickedStarsNeeded = value; } }

    private int m_lastPlayedWorld;
    /// <summary>
    /// Writes to storage on every assignment, including the load in Awake and each LevelCompleted
    /// call.
    /// </summary>
    public int lastPlayedWorld { get { return m_lastPlayedWorld; }
        set
        {
            m_lastPlayedWorld = value;
            ES2.Save(m_lastPlayedWorld, "settings?tag=lastPlayedWorld");
        }
    }

    private float m_currentGameVersion;
    /// <summary>
    /// Saved as a float under its own tag. Awake compares it with versionNumber to detect an
    /// update.
    /// </summary>
    public float currentGameVersion { get { return m_currentGameVersion; }
        set
        {
            m_currentGameVersion = value;
            ES2.Save(m_currentGameVersion, "settings?tag=currentGameVersion");
        }
    }

    private bool m_gameAudio;
    /// <summary>
    /// Persists the choice, then applies it to MasterAudio by setting master volume to full or to
    /// zero. Assigning it in Awake therefore restores the audio state as well as the flag.
    /// </summary>
    public bool gameAudio { get { return m_gameAudio; } set
        {
            m_gameAudio = value;
            ES2.Save(m_gameAudio, "settings?tag=soundActive");
            if(value)
            {
                DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 1.0f;
            }
            else
            {
                DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel = 0.0f;
            }
        }
    }
    private bool m_gameMusic;
    /// <summary>
    /// Unlike gameAudio, this mutes or unmutes playlists instead of changing a volume level, so
    /// sound effects are unaffected.
    /// </summary>
    public bool gameMusic { get { return m_gameMusic; }
        set
        {
            
            m_gameMusic = value;
            ES2.Save(m_gameMusic, "settings?tag=musicActive");
            if(value)
            {
                DarkTonic.MasterAudio.MasterAudio.UnmuteAllPlaylists();
            }
            else
            {
                DarkTonic.MasterAudio.MasterAudio.MuteAllPlaylists();
            }
        }
    }

    /// <summary>
    /// The inspector default is overridden to false in Awake before any purchase flags are read.
    /// </summary>
    public bool isPaidGame = true;

    private bool m_allWorldUnlockPurchased;
    public bool allWorldUnlockPurchased { get { return m_allWorldUnlockPurchased; } set
        {
            m_allWorldUnlockPurchased = value;
            ES2.Save(m_allWorldUnlockPurchased, "purchases?tag=allWorldUnlockPurchased");
        }
    }

    private bool m_premiumPurchased;
    public bool premiumPurchased { get { return m_premiumPurchased; }
        set
        {
            m_premiumPurchased = value;
            ES2.Save(m_premiumPurchased, "purchases?tag=premiumPurchased");
        }
    }

    private bool m_payingUser;
    public bool payingUser { get { return m_payingUser; }
        set
        {
            m_payingUser = value;
            ES2.Save(m_payingUser, "purchases?tag=payingUser");
        }
    }

    /// <summary>
    /// The storage tag is spelled "Acquired" while the member is not. Any code that reads the value
    /// directly from storage must use the tag spelling.
    /// </summary>
    private int m_freeSolutionsAccuired;
    public int freeSolutionsAccuired { get { return m_freeSolutionsAccuired; }
        set
        {
            m_freeSolutionsAccuired = value;
            ES2.Save(m_freeSolutionsAccuired, "settings?tag=freeSolutionsAcquired");
        }
    }

    private int m_sessionCount;
    /// <summary>
    /// Awake loads this and then increments it, so each launch causes two saves. For example, a
    /// stored 4 is written back as 4 and then as 5.
    /// </summary>
    public int sessionCount { get { return m_sessionCount; }
        set
        {
            m_sessionCount = value;
            ES2.Save(m_sessionCount, "settings?tag=sessionCount");
        }
    }

    private int m_versionSessionCount;
    /// <summary>
    /// Counts launches since the last detected version change. GameWasUpdated resets it to 1.
    /// </summary>
    public int versionSessionCount { get { return m_versionSessionCount; }
        set
        {
            m_versionSessionCount = value;
            ES2.Save(m_versionSessionCount, "settings?tag=versionSessionCount");
        }
    }

    private int m_hasShownHintPrompt;
    /// <summary>
    /// Read by the currentLevelRestarts setter. While it is 0, the eighth restart also counts as a
    /// prompt point.
    /// </summary>
    public int hasShownHintPrompt { get { return m_hasShownHintPrompt; }
        set
        {
            m_hasShownHintPrompt = value;
            ES2.Save(m_hasShownHintPrompt, "settings?tag=hasShownHintPrompt");
        }
    }


    private bool m_hasRatedThisVersion;
    public bool hasRatedThisVersion { get { return m_hasRatedThisVersion; }
        set
        {
            m_hasRatedThisVersion = value;
            ES2.Save(m_hasRatedThisVersion, "settings?tag=hasRatedThisVersion");
        }
    }

    private System.DateTime m_rateTime;
    /// <summary>
    /// A DateTime can't be saved directly here, so it is stored as the long from ToBinary and
    /// restored with FromBinary in Awake.
    /// </summary>
    public System.DateTime rateTime { get { return m_rateTime; }
        set
        {
            m_rateTime = value;
            ES2.Save(m_rateTime.ToBinary(), "settings?tag=rateTime");
        }
    }

    private string m_currentWorldID;
    /// <summary>
    /// Not persisted. The lookups below compare this against World.worldID values built in Start,
    /// e.g. "World_01".
    /// </summary>
    public string currentWorldID { get { return m_currentWorldID; } set
        {
            m_currentWorldID = value;
        }
    }

    private string m_currentLevelID;
    public string currentLevelID { get { return m_currentLevelID; } set
        {
            m_currentLevelID = value;
        }
    }

    /// <summary>
    /// Names the level whose unlock timer GetCurrentUnlockTime and UpdateCurrentUnlockTime act on.
    /// Those two methods search it differently, so it should be set to a level in the current
    /// world.
    /// </summary>
    private string m_unlockTimeLevelID;
    public string unlockTimeLevelID { get { return m_unlockTimeLevelID; } set
        {
            m_unlockTimeLevelID = value;
        }
    }

    private string m_nextLevelID;
    /// <summary>
    /// Cached result of GetNextLevel. It keeps its previous value when the current level can't be
    /// found.
    /// </summary>
    public string nextLevelID { get { return m_nextLevelID; } set
        {
            m_nextLevelID = value;
        }
    }

    private int m_currentLevelRestarts;
    /// <summary>
    /// Setting the restart count may open a solution popup. For example, at 3 restarts on a level
    /// with fewer than 3 stars, the FreeSolution popup opens if no free solution has been acquired
    /// yet, and BuySolutionsPrompt opens otherwise.
    /// </summary>
    public int currentLevelRestarts { get { return m_currentLevelRestarts; }
        set
        {
            m_currentLevelRestarts = value;

            // Both indices fall back to 0 when the current IDs don't match, so a bad ID reads
            // world 0, level 0.
            int levelIndex = Instance.GetCurrentLevelIndex();
            int worldIndex = Instance.GetCurrentWorldIndex();

            // The prompt fires on exactly 3 restarts, or on exactly 8 if the hint prompt has never
            // been shown. Counts of 4 or 9 never prompt.
            bool promptSolution = m_currentLevelRestarts == 3 || (m_currentLevelRestarts == 8 && hasShownHintPrompt == 0);

			//Don't show solution prompt on levels 1-1 to 1-3:
			if (levelIndex < 3 && worldIndex == 0) {return;}

            // This line runs only after the early return, so the first three levels of world 0 are
            // never indexed for stars here.
            int stars = Instance.worlds[worldIndex].levels[levelIndex].collectedStars;

            if (promptSolution && freeSolutionsAccuired == 0 && stars < 3)
            {
                UIManager.Instance.PopIn("FreeSolution", true);
            }
            else if (promptSolution && stars < 3)
            {
                UIManager.Instance.PopIn("BuySolutionsPrompt", true); // Buy sol 2, 3 or medal
            }
        }
    }

    private BackgroundManager m_backgroundManager;
    /// <summary>
    /// Its null state is what inMainMenu reports. Scenes assign and clear it.
    /// </summary>
    public BackgroundManager backgroundManager { get { return m_backgroundManager; }
        set
        {
            m_backgroundManager = value;
        }
    }

    public Popup_Shop.ShopState shopState = Popup_Shop.ShopState.Uninitiated;
    bool m_inMainMenu;
    /// <summary>
    /// The getter overwrites the stored flag from backgroundManager on every read. A value assigned
    /// through the setter therefore lasts only until the next get: true whenever a background
    /// manager is set, false otherwise.
    /// </summary>
    public bool inMainMenu
    {
        get
        {
            if(m_backgroundManager == null)
            {
                inMainMenu = false;
            }
            else { inMainMenu = true; }
            return m_inMainMenu;
        }
        set
        {
            m_inMainMenu = value;
        }
            
    }

    /// <summary>
    /// These three are filled by SetupIngameManagers when a gameplay scene starts.
    /// </summary>
    public EndScreenCamera endScreenCamera;
    public Camera backgroundCamera;
    public GameplayManager gameplayManager;

    [System.Serializable]
    public class World
    {
        public string worldName;
        public bool unlocked;
        /// <summary>
        /// Compared against the total stars collected across all worlds, not against this world's
        /// own stars.
        /// </summary>
        public int starsToUnlock;
        public string worldSprite;

        [HideInInspector]
        public string worldID;
        [HideInInspector]
        public int worldIndex;

        [HideInInspector]
        public int totalStars;
        [HideInInspector]
        public int collectedStars;


        [HideInInspector]
        public int bonusLevelCount;

        [HideInInspector]
        public int totalMedals;
        [HideInInspector]
        public int collectedMedals;

        public List<Level> levels;
    }

    [System.Serializable]
    public class Medal
    {
        public bool hasMedal;
        public bool starsAsGoal;
        public int starGoal;

        public bool timeAsGoal;
        public float timeGoal; 

        public bool scoreAsGoal;
        public int scoreGoal;

        public bool useSliders;
        public int sliders;

        public bool useGums;
        public int gums;

        public bool useButtons;
        public int buttons;

        public bool useBalloons;
        public int balloons;

        public bool useSpiders;
        public int spiders;

        public bool useWheels;
        public int wheels;
    }

    [System.Serializable]
    public class Level
    {
        /// <summary>
        /// If left empty for a regular level, Start generates one. For bonus levels, Start always
        /// replaces it.
        /// </summary>
        public string levelID;
        public string levelName;
        public bool isBonusLevel;
        /// <summary>
        /// Compared with the medal count across all worlds, not per world, in
        /// UpdateMedalsCollected.
        /// </summary>
        public int medalsNeededToUnlock;

        public Medal medal;

        [HideInInspector]
        public bool unlocked;

        /// <summary>
        /// Numbered separately for regular and bonus levels, so a world can have both a regular "1"
        /// and a bonus "1".
        /// </summary>
        [HideInInspector]
        public string levelNumber;
        [HideInInspector]
        public int collectedStars;
        [HideInInspector]
        public int highScore;
        [HideInInspector]
        public bool medalCollected;
        [HideInInspector]
        public bool medalSolutionPurchased;
        [HideInInspector]
        public bool solution1Purchased;
        [HideInInspector]
        public bool solution2Purchased;
        [HideInInspector]
        public bool solution3Purchased;

        /// <summary>
        /// When the level becomes playable for a free user. IsLevelTimeUnlocked treats a time at or
        /// after now as still locked.
        /// </summary>
        [HideInInspector]
        public System.DateTime unlockTimeStamp;
    }
    
    /// <summary>
    /// Order matters: the index of each world gives its save key ("world" + index) and its
    /// generated ID, so reordering the list changes which saved data each world receives.
    /// </summary>
    public List<World> worlds = new List<World>();

    private int totalStarsCollected = 0;
    private int totalStars = 0;

    private int totalMedalsCollected = 0;
    private int totalMedals = 0;

    private LevelManager levelmanager;
    private InternetReachabilityVerifier internetReachabilityVerifier;

	// Use this for initialization
	void Awake ()
    {
        // Setting the singleton first means the property setters below can run, and
        // currentLevelRestarts can refer to Instance.
        Instance = this;
        levelmanager = GameObject.Find("_LevelManager").GetComponent<LevelManager>();
        internetReachabilityVerifier = FindObjectOfType<InternetReachabilityVerifier>();

        Resources.UnloadUnusedAssets();

        // Forced to false before the purchase flags load, so a fresh install defaults
        // premiumPurchased and payingUser to false.
        isPaidGame = false;

        // Each setting is either loaded or given a default through its property. Because the
        // setters save, every key exists after the first launch, and the audio and music setters
        // also apply the state immediately.
        if (ES2.Exists("settings?tag=soundActive")) { gameAudio = ES2.Load<bool>("settings?tag=soundActive"); } else { gameAudio = true; }
        if (ES2.Exists("settings?tag=musicActive")) { gameMusic = ES2.Load<bool>("settings?tag=musicActive"); } else { gameMusic = true; }

        if (ES2.Exists("settings?tag=hasShownHintPrompt")) { hasShownHintPrompt = ES2.Load<int>("settings?tag=hasShownHintPrompt"); } else { hasShownHintPrompt = 0; }
        if (ES2.Exists("settings?tag=lastPlayedWorld")) { lastPlayedWorld = ES2.Load<int>("settings?tag=lastPlayedWorld"); } else { lastPlayedWorld = 0; }

        if (ES2.Exists("purchases?tag=allWorldUnlockPurchased")) { allWorldUnlockPurchased = ES2.Load<bool>("purchases?tag=allWorldUnlockPurchased"); } else { allWorldUnlockPurchased = false; }
        if (ES2.Exists("purchases?tag=premiumPurchased")) { premiumPurchased = ES2.Load<bool>("purchases?tag=premiumPurchased"); } else { premiumPurchased = isPaidGame; }
        if (ES2.Exists("purchases?tag=payingUser")) { payingUser = ES2.Load<bool>("purchases?tag=payingUser"); } else { payingUser = isPaidGame; }
        if (ES2.Exists("settings?tag=freeSolutionsAcquired")) { freeSolutionsAccuired = ES2.Load<int>("settings?tag=freeSolutionsAcquired"); } else { freeSolutionsAccuired = 0;}
        if (ES2.Exists("settings?tag=sessionCount")) { sessionCount = ES2.Load<int>("settings?tag=sessionCount"); sessionCount++; } else { sessionCount = 1; }
        // This count is loaded and incremented before the version check below, so if an update is
        // detected GameWasUpdated resets it to 1.
        if (ES2.Exists("settings?tag=versionSessionCount")) { versionSessionCount = ES2.Load<int>("settings?tag=versionSessionCount"); versionSessionCount++; } else { versionSessionCount = 1; }
        if (ES2.Exists("settings?tag=currentGameVersion")) {
            // GameWasUpdated saves hasRatedThisVersion and rateTime, which are read just below.
            // Those reads therefore see the reset values rather than the ones from before the
            // update.
            currentGameVersion = ES2.Load<float>("settings?tag=currentGameVersion"); if(versionNumber > currentGameVersion) { GameWasUpdated(); };
        } else { currentGameVersion = versionNumber; }
        if (ES2.Exists("settings?tag=hasRatedThisVersion")) { hasRatedThisVersion = ES2.Load<bool>("settings?tag=hasRatedThisVersion"); } else { hasRatedThisVersion = false; }
        if (ES2.Exists("settings?tag=rateTime"))
        {
            rateTime = System.DateTime.FromBinary(ES2.Load<long>("settings?tag=rateTime"));
        }
        else
        {
            // On a first launch, the rate timer starts 24 hours after the current UTC time.
            rateTime = System.DateTime.UtcNow.AddHours(24);
        }


    }

    /// <summary>
    /// Runs after every Awake, so the singletons used here, such as DebugSettings and AdManager,
    /// are already set. Per world, it assigns IDs and star totals, restores saved progress, numbers
    /// and names the levels, and counts medals. It then unlocks worlds whose star threshold is met
    /// and makes sure each unlocked world's first level is open.
    /// </summary>
    void Start()
    {
        for(int w = 0; w < worlds.Count; w++)
        {
            //Set World IDs
            if (w < 9)
            {
                // Pads single digits. Index 0 gives "World_01", and index 9 gives "World_10"
                // through the else branch.
                worlds[w].worldID = "World_0"+(w + 1);
            } else
            {
                worlds[w].worldID = "World_" + (w + 1);
            }
            worlds[w].worldIndex = w;

            //Set Max number of stars
            worlds[w].totalStars = worlds[w].levels.Count * 3;
            // Each level is worth 3 stars, so a world of 20 levels adds 60 to the grand total.
            totalStars += worlds[w].totalStars;

            //First level in world is unlocked if world is unlocked
            if(worlds[w].unlocked)
            {
                // Applies the inspector's unlocked flag before saved data loads. LoadWorldInfo and
                // LoadLevelInfo below can then replace these flags with stored values.
                worlds[w].levels[0].unlocked = true;
            }
            

            // Loading by index works even before level IDs exist, because the save keys use
            // indices and not IDs.
            LoadWorldInfo(w);

            int regularLevels = 0;
            int bonusLevels = 0;

            for (int l = 0; l < worlds[w].levels.Count; l++)
            {
                LoadLevelInfo(w, l);


                if(worlds[w].levels[l].isBonusLevel == false)
                {
                    regularLevels++;
                    // Only regular levels advance this counter. With levels regular, bonus,
                    // regular, the numbers are "1", "1" (bonus) and "2".
                    worlds[w].levels[l].levelNumber = regularLevels.ToString();
                    if (regularLevels < 10 && string.IsNullOrEmpty(worlds[w].levels[l].levelID))
                    {
                        // For example, world index 0 with the third regular level gives
                        // "World1_Level_03". This format differs from the "World_01" world IDs.
                        worlds[w].levels[l].levelID = "World" + (w + 1) + "_Level_0" + regularLevels;
                    }
                    else if (string.IsNullOrEmpty(worlds[w].levels[l].levelID))
                    {
                        worlds[w].levels[l].levelID = "World" + (w + 1) + "_Level_" + regularLevels;
                    }

                    // A debug convenience: while the debug settings button is enabled, a regular
                    // level opens automatically once the level before it is unlocked and has a
                    // positive high score.
                    if(
                        DebugSettings.Instance.showDebugSettingsButton == true && 
                        l - 1 >= 0 && 
                        worlds[w].levels[l-1].unlocked && 
                        worlds[w].levels[l-1].highScore > 0 &&
                        worlds[w].levels[l].unlocked == false &&
                        worlds[w].levels[l].isBonusLevel == false
                    )
                    {
                        UnlockLevel(w, l);
                    }
                }
                else
                {
                    bonusLevels++;
                    worlds[w].levels[l].levelNumber = bonusLevels.ToString(); 
                    // Always reassigned, and always written with a "0" before the counter, so the
                    // tenth bonus level would become "World1_BonusLevel_010".
                    worlds[w].levels[l].levelID = "World" + (w + 1) + "_BonusLevel_0"+ bonusLevels;
                }


                if (worlds[w].levels[l].medal.hasMedal)
                {
                    totalMedals++;
                }

            }

            // Computed once here. Only Start sets bonusLevelCount.
            worlds[w].bonusLevelCount = bonusLevels;

            // Passing false recomputes the totals without triggering world unlocks or popups
            // during startup. Worlds not yet processed contribute their loaded collectedStars or
            // zero.
            UpdateStarsCollected(w, false);
            // Recomputes medal counts for all worlds on every iteration, so bonus levels in worlds
            // already processed can be unlocked during the loop.
            UpdateMedalsCollected();
        }

        //Unlock the worlds that is unlocked at this moment
        for (int i = 0; i < worlds.Count; i++)
        {
            // Runs after all stars are summed, so thresholds are checked against the full total.
            // Unlocks here show no popup.
            if(worlds[i].unlocked == false && worlds[i].starsToUnlock <= totalStarsCollected)
            {
                UnlockWorld(i, false);
            }
        }

        //Open if needed
        for(int i = 0; i < worlds.Count; i++)
        {
            // Covers worlds whose saved or inspector state is unlocked but whose first level was
            // saved as locked.
            if(worlds[i].unlocked == true && worlds[i].levels[0].unlocked == false)
            {
                UnlockLevel(i, 0);
            }
        }
        




    }

    /// <summary>
    /// Treats the current launch as the first launch of a new version. The rate timer restarts 24
    /// hours from now and the per-version counters reset. Every assignment here goes through a
    /// saving setter.
    /// </summary>
    public void GameWasUpdated()
    {
        Debug.Log("Game was updated from: " + currentGameVersion + " to: " + versionNumber);
        rateTime = System.DateTime.UtcNow.AddHours(24);
        versionSessionCount = 1;
        hasRatedThisVersion = false;
        currentGameVersion = versionNumber;
        
    }

    /// <summary>
    /// Returns true in every case.
    /// </summary>
    public bool isConnectionVerified()
    {
        return true;
    }

    /// <summary>
    /// Returns false in every case, and so does ShouldShowRateOnLevelComplete.
    /// </summary>
    public bool ShouldShowRateInMainMenu()
    {
        return false;
    }

    public bool ShouldShowRateOnLevelComplete()
    {
        return false;
    }
    
    /// <summary>
    /// Records the result for the level matching currentWorldID and currentLevelID. Stars and high
    /// score only ever increase. A new star total may unlock the next world with a popup. A medal
    /// may unlock bonus levels. The next regular level is unlocked. Analytics, game services and
    /// customization unlocks are updated, and the level is saved. If the IDs match nothing, only
    /// the push setup at the end runs.
    /// </summary>
    public void LevelCompleted(int starsCollected, int score, bool medalCollected)
    {

        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                // Assigning this saves it, so the world is remembered even when nothing else about
                // the level changed.
                lastPlayedWorld = w;
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {

                        if (starsCollected > worlds[w].levels[l].collectedStars)
                        {
                            worlds[w].levels[l].collectedStars = starsCollected;
                            // Passing true means a world whose threshold is newly met is unlocked
                            // with the WorldUnlocked popup.
                            UpdateStarsCollected(w, true);
                        }
                        if (score > worlds[w].levels[l].highScore)
                        {
                            worlds[w].levels[l].highScore = score;
                        }
                        if (medalCollected)
                        {
                            worlds[w].levels[l].medalCollected = true;
                            UpdateMedalsCollected();
                        }
                        // Bonus levels are skipped here because they open through the medal count
                        // in UpdateMedalsCollected, not by finishing the level before them.
                        if (l < worlds[w].levels.Count - 1 && worlds[w].levels[l + 1].isBonusLevel == false)
                        {
                            UnlockLevel(w, l + 1);
                        }

						// Track solutions used analytics event
						const string analyticsTitle = "LevelCompleted";
						Dictionary<string, object> analyticsData = new Dictionary<string, object>();
						analyticsData.Add("worldIndex", w);
						analyticsData.Add("levelIndex", l);
						// These read the solution flags through GetCurrentWorldIndex and
						// GetCurrentLevelIndex, which resolve to the same w and l when the IDs
						// match.
						analyticsData.Add("solution1Used", IsCurrentSolutionPurchased(1));
                        analyticsData.Add("solution2Used", IsCurrentSolutionPurchased(2));
                        analyticsData.Add("solution3Used", IsCurrentSolutionPurchased(3));
						UnityEngine.Analytics.Analytics.CustomEvent(analyticsTitle, analyticsData);

						GameServiceManager.Instance.UpdateAchievementProgress();
                        GameServiceManager.Instance.UpdateLeaderboardListing(w);


                        CustomizationManager.Instance.CheckNewUnlocks();

                        // Saved last so the stored stars, score and medal reflect all the updates
                        // above. UnlockLevel has already saved the next level.
                        SaveLevelInfo(w, l);
                        // Leaves only the level loop. The outer loop continues over the remaining
                        // worlds.
                        break;
                    }
                }
            }

            

            
        }

        if(PushManager.Instance)
        {
            PushManager.Instance.SetupLevelPush();
        }

        
    }

    /// <summary>
    /// Passing false unlocks every world without popups. UnlockLevel on each level, including bonus
    /// levels, may set a wait timestamp on levels that were still locked.
    /// </summary>
    public void UnlockAllWorldsAndLevels()
    {
        for (int i = 0; i < worlds.Count; i++ )
        {
            UnlockWorld(i, false);
            for (int j = 0; j < worlds[i].levels.Count; j++ )
            {
                UnlockLevel(i, j);
            }
        }
    }

    public void UnlockAllWorlds()
    {
        for (int i = 0; i < worlds.Count; i++)
        {
            UnlockWorld(i, false);
        }
    }

   /// <summary>
   /// Builds a one-based display code. For example, world index 1 with level index 4 gives "2-5".
   /// It returns "" when the world ID matches nothing, and only the world number, e.g. "2", when
   /// the level ID doesn't match.
   /// </summary>
   public string GetCurrentLevelID()
    {
        string levelCode = "";

        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                levelCode += (w+1);

                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {
                        levelCode += ("-" + (l + 1));
                    }
                }
            }
        }

        return levelCode;
    }

   public string GetCurrentLevelName()
   {
       for (int w = 0; w < worlds.Count; w++)
       {
           if (currentWorldID == worlds[w].worldID)
           {
               for (int l = 0; l < worlds[w].levels.Count; l++)
               {
                   if (currentLevelID == worlds[w].levels[l].levelID)
                   {
                       // The level ID doubles as the localization key.
                       return Language.Get(worlds[w].levels[l].levelID);
                   }
               }
           }
       }

       return "NoNameEntered";
   }

    /// <summary>
    /// Searches only the current world for unlockTimeLevelID. If there is no match, it returns the
    /// current UTC time, which IsLevelTimeUnlocked would treat as already reached.
    /// </summary>
    public System.DateTime GetCurrentUnlockTime()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (m_unlockTimeLevelID == worlds[w].levels[l].levelID)
                    {
                        return worlds[w].levels[l].unlockTimeStamp;
                    }
                }
            }
        }

        return System.DateTime.UtcNow;
    }

    public bool GetMedalStatus()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {
                        return (worlds[w].levels[l].medalCollected);
                    }
                }
            }
        }

        Debug.Log("GetMedalStatus: Failed");
        return false;
    }

    /// <summary>
    /// Sets nextLevelID to the following level's ID if that level is unlocked, or to "LASTLEVEL" if
    /// it is locked or the current level is the world's last. It doesn't cross into the next world.
    /// </summary>
    public string GetNextLevel()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int i = 0; i < worlds[w].levels.Count; i++)
                {
                    if (currentLevelID == worlds[w].levels[i].levelID)
                    {
                        if (i < worlds[w].levels.Count - 1)
                        {
                            if (worlds[w].levels[i + 1].unlocked)
                            {
                                nextLevelID = worlds[w].levels[i + 1].levelID;
                            }
                            else
                            {
                                nextLevelID = "LASTLEVEL";
                            }
                        }
                        else
                        {
                            nextLevelID = "LASTLEVEL";
                        }
                    }
                }
            }
        }
        return nextLevelID;
    }

   public Medal GetMedalGoals()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {
                        return (worlds[w].levels[l].medal);
                    }
                }
            }
        }

        Debug.Log("GetMedalGoals: Couldn't find Medal");
        return null;
    }

    public List<World> GetWorlds()
    {
        return worlds;
    }

    /// <summary>
    /// Falls back to worlds[0] when currentWorldID matches nothing. An empty list throws here.
    /// </summary>
    public World GetWorld()
    {
        int worldIndex = 0;

        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                worldIndex = w;
            }
        }

        return worlds[worldIndex];
    }

    public World GetWorld(string worldId)
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (worldId == worlds[w].worldID)
            {
                return (worlds[w]);
            }
        }
        Debug.Log("GameManager: World not found");
        // The same fallback as the parameterless overload, but logged.
        return worlds[0];
    }

    public World GetWorld(int worldIndex)
    {
        // Only the upper bound is checked. A negative index reaches the List indexer, which throws
        // ArgumentOutOfRangeException.
        if(worldIndex < worlds.Count)
        {
            return worlds[worldIndex];
        }
        else
        {
            return null;
        }
    }

    public Level GetLevel(string levelID)
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            for (int l = 0; l < worlds[w].levels.Count; l++)
            {
                if (levelID == worlds[w].levels[l].levelID)
                {
                    return (worlds[w].levels[l]);
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes push setup, then asks LevelManager to load the scene. The very first level goes
    /// through LoadIntro instead of LoadLevel.
    /// </summary>
    public void LoadLevel()
    {
        if(PushManager.Instance)
        {
            PushManager.Instance.SetupLevelPush();
        }

        if (currentLevelID == "World1_Level_01")
        {
            levelmanager.LoadIntro(currentWorldID, currentLevelID);
        }
        else
        {
            levelmanager.LoadLevel(currentWorldID, currentLevelID);
        }

    }

    /// <summary>
    /// Works in two phases: a call with false only starts the nextLevel transition, and a call with
    /// true advances currentLevelID and loads it. With true, GetNextLevel may yield "LASTLEVEL",
    /// which is passed to LevelManager as is.
    /// </summary>
    public void LoadNextLevel(bool transitionComplete)
    {
        if (transitionComplete)
        {
            currentLevelID = GetNextLevel();
            levelmanager.LoadNextLevel(currentLevelID);
        }
        else
        {
            UIManager.Instance.Transition(TransitionManager.TransitionType.nextLevel);
        }
    }

    public void LoadWorldSelect()
    {
        levelmanager.LoadWorldSelect();
    }

    public void LoadLevelSelect()
    {
        levelmanager.LoadLevelSelect();
    }

    /// <summary>
    /// Called from a gameplay scene to hand over its per-scene references. They are kept as they
    /// are until the next call.
    /// </summary>
    public void SetupIngameManagers(GameplayManager gameplayManagerRef, Camera backgroundCameraRef, EndScreenCamera endscreenCameraRef)
    {
        gameplayManager = gameplayManagerRef;
        endScreenCamera = endscreenCameraRef;
        backgroundCamera = backgroundCameraRef;
    }

    //get stars collected
    public int GetStarsCollected()
    {
        return totalStarsCollected;
    }
    /// <summary>
    /// Only zeroes the cached total. The next UpdateStarsCollected call recomputes it from the
    /// per-world values.
    /// </summary>
    public void ResetStarsCollected()
    {
        totalStarsCollected = 0;
    }

    //get medals collected
    public int GetMedalsCollected()
    {
        return totalMedalsCollected;
    }

    /// <summary>
    /// Type 0 is the medal solution, and 1 to 3 are the numbered solutions. Any other value logs
    /// and returns false.
    /// </summary>
    public bool IsCurrentSolutionPurchased(int type)
    {
        int worldIndex = GetCurrentWorldIndex();
        int levelIndex = GetCurrentLevelIndex();

        if (type == 0)
        {
            return worlds[worldIndex].levels[levelIndex].medalSolutionPurchased;
        }
        else if (type == 1)
        {
            return (worlds[worldIndex].levels[levelIndex].solution1Purchased);
        }
        else if (type == 2)
        {
            return (worlds[worldIndex].levels[levelIndex].solution2Purchased);
        }
        else if (type == 3)
        {
            return (worlds[worldIndex].levels[levelIndex].solution3Purchased);
        }
        else
        {
            Debug.Log("IsCurrentSolutionPurchased: Wrong solution type");
            return false;
        }
    }

    /// <summary>
    /// Mirrors the currentLevelRestarts rule: the first three levels of world 0 (indices 0 to 2)
    /// have no solution, and every other level does.
    /// </summary>
    public bool CurrentLevelHasSolution() {

        int worldIndex = GetCurrentWorldIndex();
        int levelIndex = GetCurrentLevelIndex();

        if (worldIndex == 0) { return (levelIndex > 2) ; }

        return true;
    }

    /// <summary>
    /// The analytics event name ends with the type, e.g. "usedSolution2". It is sent, and the level
    /// is saved, even for a type outside 0 to 3, in which case no flag changes.
    /// </summary>
    public void PurchaseCurrentSolution(int type)
    {
        int worldIndex = GetCurrentWorldIndex();
        int levelIndex = GetCurrentLevelIndex();

        const string analyticsTitle = "usedSolution";
	    Dictionary<string, object> analyticsData = new Dictionary<string, object>();
	    analyticsData.Add("worldIndex", worldIndex);
	    analyticsData.Add("levelIndex", levelIndex);
	    UnityEngine.Analytics.Analytics.CustomEvent(analyticsTitle + type, analyticsData);

		if (type == 0)
        {
            worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = true;
        }
        else if (type == 1)
        {
            worlds[worldIndex].levels[levelIndex].solution1Purchased = true;
        }
        else if(type == 2)
        {
            worlds[worldIndex].levels[levelIndex].solution2Purchased = true;
        }
        else if (type == 3)
        {
            worlds[worldIndex].levels[levelIndex].solution3Purchased = true;
        }
        SaveLevelInfo(worldIndex, levelIndex);

    }

    public int GetHighscore()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {
                        return worlds[w].levels[l].highScore;
                    }
                }
            }
        }

        Debug.Log("GetHighscore failed");
        return 0;
    }

    //return MaxStars
    public int GetTotalStars()
    {
        return totalStars;
    }

    public int GetTotalMedals()
    {
        return totalMedals;
    }

    /// <summary>
    /// Returns the highest index whose star threshold is met, whether or not the world is marked
    /// unlocked. With thresholds 0, 30, 60 and 45 stars, it returns 1. If none qualify, it returns
    /// 0.
    /// </summary>
    public int GetLastUnlockedWorld()
    {
        int worldIndex = 0;

        for(int i = 0; i < worlds.Count; i++)
        {
            if (worlds[i].starsToUnlock <= GetStarsCollected())
            {
                worldIndex = i;
            }
        }

        return worldIndex;
    }

    /// <summary>
    /// A failed lookup returns 0 and not an error, so callers index the first world instead.
    /// </summary>
    public int GetCurrentWorldIndex()
    {
        for (int i = 0; i < worlds.Count; i++)
        {
            if (currentWorldID == worlds[i].worldID)
            {
                return i;
            }
        }
        Debug.Log("GetCurrentWorldIndex failed, couldn't find world");
        return 0;
    }

    /// <summary>
    /// Like GetCurrentWorldIndex, a miss returns 0, so callers read the world's first level.
    /// </summary>
    public int GetCurrentLevelIndex()
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            if (currentWorldID == worlds[w].worldID)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    if (currentLevelID == worlds[w].levels[l].levelID)
                    {
                        return l;
                    }
                }
            }
        }

        Debug.Log("GetCurrentLevelIndex failed, couldn't find level");
        return 0;
    }

    public int GetMaxLevelsOnWorld()
    {
        int maxLevels = 0;

        for(int i = 0; i < worlds.Count; i++)
        {
            if(worlds[i].levels.Count > maxLevels)
            {
                maxLevels = worlds[i].levels.Count;
            }
        }

        return maxLevels;
    }

    public bool IsLevelUnlocked(string levelID)
    {

        for (int w = 0; w < worlds.Count; w++)
        {
            for (int l = 0; l < worlds[w].levels.Count; l++)
            {
                if ( levelID == worlds[w].levels[l].levelID)
                {
                    return worlds[w].levels[l].unlocked;
                }
            }
        }

        Debug.Log("IsLevelUnlocked failed, couldn't find level");
        return false;
    }

    /// <summary>
    /// Premium, paid or the all-worlds purchase open every level. Otherwise, a level that is
    /// locked, or whose unlock time is now or later, counts as open only if the "world" + (w+1)
    /// item was purchased. An unknown ID returns false.
    /// </summary>
    public bool IsLevelTimeUnlocked(string levelID)
    {

        //If you have all purchases or paid version:
        bool hasAllWorldPurchased = TransactionManager.Instance.HasPurchasedItem("unlockallworlds");

        if((premiumPurchased || isPaidGame) || hasAllWorldPurchased)
        {
            return true;
        }


        for (int w = 0; w < worlds.Count; w++)
        {
            for (int l = 0; l < worlds[w].levels.Count; l++)
            {
                if (levelID == worlds[w].levels[l].levelID)
                {
                    if((!worlds[w].levels[l].unlocked) || (worlds[w].levels[l].unlockTimeStamp >= System.DateTime.UtcNow))
                    {
                        //If world purchased:
                        bool hasWorldPurchased = TransactionManager.Instance.HasPurchasedItem("world" + (w+1));
                        return hasWorldPurchased;
                        
                    }
                    else
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Shifts the waiting level's unlock time by change minutes, where negative values bring it
    /// closer. For example, -30 on a stamp at 14:00 gives 13:30. The level is saved and push
    /// notifications are set up again.
    /// </summary>
    public void UpdateCurrentUnlockTime(float change)
    {
        for (int w = 0; w < worlds.Count; w++)
        {
            for (int l = 0; l < worlds[w].levels.Count; l++)
            {

                if (unlockTimeLevelID == worlds[w].levels[l].levelID)
                {
                    worlds[w].levels[l].unlockTimeStamp = worlds[w].levels[l].unlockTimeStamp.AddMinutes(change);
                    SaveLevelInfo(w, l);
                }

            }
        }

        if (PushManager.Instance)
        {
            PushManager.Instance.SetupLevelPush();
        }
    }

    /// <summary>
    /// Recomputes this world's star sum and the total across all worlds. With notifyUnlock set, it
    /// then unlocks at most one locked world from worldIndex onward whose threshold is met, and
    /// shows the popup.
    /// </summary>
    void UpdateStarsCollected(int worldIndex, bool notifyUnlock)
    {
        int newCollectedStars = 0;

            for (int l = 0; l < worlds[worldIndex].levels.Count; l++)
            {
                newCollectedStars +=  worlds[worldIndex].levels[l].collectedStars;
            }

            worlds[worldIndex].collectedStars = newCollectedStars;


        totalStarsCollected = 0;
        for (int w = 0; w < worlds.Count; w++)
        {
            totalStarsCollected += worlds[w].collectedStars;
        }


        if (worldIndex < worlds.Count && notifyUnlock)
        {
            for(int w = worldIndex; w < worlds.Count; w++)
            {
                if (!worlds[w].unlocked && worlds[w].starsToUnlock <= totalStarsCollected)
                {
                    UnlockWorld(w, notifyUnlock);
                    // Stopping at the first match means one call opens one world. For example,
                    // with 62 stars and worlds needing 55 and 60 both locked, only the earlier of
                    // the two in list order opens.
                    break;
                }
            }
            
        }
        
    }

    /// <summary>
    /// Rebuilds per-world and total medal counts from the level flags. It then unlocks bonus levels
    /// in unlocked worlds once the total meets their medalsNeededToUnlock, notifying game services
    /// before each unlock.
    /// </summary>
    void UpdateMedalsCollected()
    {
        int totalCollected = 0;

        for (int w = 0; w < worlds.Count; w++)
        {
            int collected = 0;
            int total = 0;

            for (int l = 0; l < worlds[w].levels.Count; l++)
            {
                if (worlds[w].levels[l].medalCollected)
                {
                    totalCollected++;
                    collected ++;
                }
                if (worlds[w].levels[l].medal.hasMedal)
                {
                   total++;
                }

                // Written after each level, so the final values are correct once the inner loop
                // ends. A world with no levels keeps its old counts.
                worlds[w].collectedMedals = collected;
                worlds[w].totalMedals = total;

            }

        }

        totalMedalsCollected = totalCollected;


        for (int w = 0; w < worlds.Count; w++)
        {
            if (worlds[w].unlocked)
            {
                for (int l = 0; l < worlds[w].levels.Count; l++)
                {
                    Level level = worlds[w].levels[l];
                    // Uses the total across all worlds. For example, a bonus level needing 5
                    // medals opens once 5 medals are collected anywhere.
                    if (level.isBonusLevel && level.unlocked == false && totalCollected >= level.medalsNeededToUnlock)
                    {
                        if(GameServiceManager.Instance)
                        {
                            GameServiceManager.Instance.BonusLevelUnlocked();
                        }
                        UnlockLevel(w, l);
                    }
                }
            }
        }
        
    }

    /// <summary>
    /// Always unlocks the world's first level along with the world, and saves the world entry. The
    /// popup and analytics event appear only when notifyUnlock is true.
    /// </summary>
    public void UnlockWorld(int worldIndex, bool notifyUnlock)
    {
        worlds[worldIndex].unlocked = true;
        UnlockLevel(worldIndex, 0);
        SaveWorldInfo(worldIndex);

        if (notifyUnlock)
        {
            UIManager.Instance.PopIn("WorldUnlocked", false);

			const string analyticsTitle = "worldUnlocked";
			Dictionary<string, object> analyticsData = new Dictionary<string, object>();
			analyticsData.Add("worldIndex", worldIndex);
			UnityEngine.Analytics.Analytics.CustomEvent(analyticsTitle, analyticsData);
		}
    }

    /// <summary>
    /// Marks a level unlocked and saves it. For free users, it also sets a wait stamp outside the
    /// first world the first time a level opens.
    /// </summary>
    void UnlockLevel(int worldIndex, int levelIndex)
    {
        bool isAlreadyUnlocked = worlds[worldIndex].levels[levelIndex].unlocked;
        worlds[worldIndex].levels[levelIndex].unlocked = true;
        System.DateTime waitTimeEnd = System.DateTime.UtcNow;

        // The wait applies only outside world index 0, only without premium or the paid flag, and
        // only on the first unlock, so repeated calls don't push the timer further out.
        if (worldIndex > 0 && !premiumPurchased && !isPaidGame && !isAlreadyUnlocked)
        {

            float waitTime = AdManager.Instance.GetWaitTime(worlds[worldIndex].worldID, worlds[worldIndex].levels[levelIndex].levelID);

            // GetWaitTime returns minutes. For example, 90 at 12:00 UTC gives a stamp of 13:30
            // UTC.
            waitTimeEnd = waitTimeEnd.AddMinutes(waitTime);
            worlds[worldIndex].levels[levelIndex].unlockTimeStamp = waitTimeEnd;
        }

        SaveLevelInfo(worldIndex, levelIndex);

        // Because ShouldShowRateOnLevelComplete returns false, this block currently never shows
        // the popup.
        if(worldIndex >= showRatePopupAtLevel.x && levelIndex >= showRatePopupAtLevel.y){
        	if(ShouldShowRateOnLevelComplete())
            {
                UIManager.Instance.PopIn("RateMyGame", true);
            }
        }
    }
    /// <summary>
    /// Writes every runtime field of the level to the entry "world{w}_{l}" with zero-based indices,
    /// e.g. world 1, level 3 goes to "world1_3". LoadLevelInfo reads the same tags back.
    /// </summary>
    void SaveLevelInfo(int worldIndex, int levelIndex)
    {
        using (ES2Writer writer = ES2Writer.Create("world" + worldIndex + "_" + levelIndex))
        {
            writer.Write(worlds[worldIndex].levels[levelIndex].collectedStars, "collectedStars");
            writer.Write(worlds[worldIndex].levels[levelIndex].highScore, "highScore");
            writer.Write(worlds[worldIndex].levels[levelIndex].medalCollected, "medalCollected");
            writer.Write(worlds[worldIndex].levels[levelIndex].unlocked, "unlocked");
            writer.Write(worlds[worldIndex].levels[levelIndex].medalSolutionPurchased, "medalSolutionPurchased");
            writer.Write(worlds[worldIndex].levels[levelIndex].solution1Purchased, "solution1Purchased");
            writer.Write(worlds[worldIndex].levels[levelIndex].solution2Purchased, "solution2Purchased");
            writer.Write(worlds[worldIndex].levels[levelIndex].solution3Purchased, "solution3Purchased");
            // Stored as a ToBinary long, which LoadLevelInfo decodes with FromBinary.
            writer.Write(worlds[worldIndex].levels[levelIndex].unlockTimeStamp.ToBinary(), "unlockTimeStamp");
            writer.Save();
        }
 
    }
    /// <summary>
    /// Stores only the star sum and unlock flag under "world{w}". Medal counts and totals are
    /// recomputed in Start instead of saved.
    /// </summary>
    void SaveWorldInfo(int worldIndex)
    {
        using (ES2Writer writer = ES2Writer.Create("world" + worldIndex))
        {
            writer.Write(worlds[worldIndex].collectedStars, "collectedStars");
            writer.Write(worlds[worldIndex].unlocked, "unlocked");
            writer.Save();
        }
    }

    /// <summary>
    /// Each tag is read only if it exists, so an entry missing a field keeps the value set before
    /// the load, such as an inspector default or the first-level unlock from Start.
    /// </summary>
    void LoadLevelInfo(int worldIndex, int levelIndex)
    {
        string path = "world" + worldIndex + "_" + levelIndex;

        if (ES2.Exists(path))
        {
            using (ES2Reader reader = ES2Reader.Create(path))
            {

                if (ES2.Exists(path + ("?tag=collectedStars"))) { worlds[worldIndex].levels[levelIndex].collectedStars = reader.Read<int>("collectedStars"); }
                if (ES2.Exists(path + ("?tag=highScore"))) { worlds[worldIndex].levels[levelIndex].highScore = reader.Read<int>("highScore"); }
                if (ES2.Exists(path + ("?tag=medalCollected"))) { worlds[worldIndex].levels[levelIndex].medalCollected = reader.Read<bool>("medalCollected"); }
                if (ES2.Exists(path + ("?tag=unlocked"))) { worlds[worldIndex].levels[levelIndex].unlocked = reader.Read<bool>("unlocked"); }
                if (ES2.Exists(path + ("?tag=medalSolutionPurchased"))) { worlds[worldIndex].levels[levelIndex].medalSolutionPurchased = reader.Read<bool>("medalSolutionPurchased"); }
                if (ES2.Exists(path + ("?tag=solution1Purchased"))) { worlds[worldIndex].levels[levelIndex].solution1Purchased = reader.Read<bool>("solution1Purchased"); }
                if (ES2.Exists(path + ("?tag=solution2Purchased"))) { worlds[worldIndex].levels[levelIndex].solution2Purchased = reader.Read<bool>("solution2Purchased"); }
                if (ES2.Exists(path + ("?tag=solution3Purchased"))) { worlds[worldIndex].levels[levelIndex].solution3Purchased = reader.Read<bool>("solution3Purchased"); }
                if (ES2.Exists(path + ("?tag=unlockTimeStamp"))) { worlds[worldIndex].levels[levelIndex].unlockTimeStamp = System.DateTime.FromBinary(reader.Read<long>("unlockTimeStamp")); }


 

            }
        }
    }

    /// <summary>
    /// Restores the saved star sum and unlock flag over the inspector values, reading each tag only
    /// if it exists.
    /// </summary>
    void LoadWorldInfo(int worldIndex)
    {

        string path = "world" + worldIndex;

        if(ES2.Exists(path)){
            using (ES2Reader reader = ES2Reader.Create(path))
            {
                if (ES2.Exists(path + ("?tag=collectedStars"))) { worlds[worldIndex].collectedStars = reader.Read<int>("collectedStars"); }
                if (ES2.Exists(path + ("?tag=unlocked"))) { worlds[worldIndex].unlocked = reader.Read<bool>("unlocked"); }
            }
        }

    }



}
