/*
 * Connects game progress to Google Play Games achievements and leaderboards, and shows a queued
 * in-game banner for each unlock. Start restores the saved auto sign-in flag and completed
 * achievements from ES2 keys, then starts a coroutine that keeps the flag in step with the real
 * sign-in state. Progress updates pass through FindAchievement or ReportProgress into
 * AchievementCompleted, which saves, unlocks online when signed in and queues a banner. The head
 * of achievementQueue is always the banner on screen; BannerShown pops it and shows the next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Prime31;
using DarkTonic.MasterAudio;

public class GameServiceManager : MonoBehaviour {
    //Public members
    public List<Achievement> achievements;
    public AchievementBanner achievementBanner;
    //Private members
    private List<Leaderboard> leaderboards = new List<Leaderboard>();
    /// <summary>
    /// Pending banners in arrival order. Index 0 is the one currently displayed, so a banner is set
    /// up only when it becomes the head.
    /// </summary>
    private List<Achievement> achievementQueue = new List<Achievement>();
    /// <summary>
    /// Language keys used for banner text, plus the MasterAudio sound name played with every
    /// banner.
    /// </summary>
    private string achievementID = "ACHIEVEMENT_UNLOCKED";
    private string bonusLevelID = "ENDSCREEN_BONUSLEVEL";
    private string unlockedID = "ENDSCREEN_UNLOCKED";
    private string achievementCompletedID = "sfx_achievement_completed";
    /// <summary>
    /// Indexed by world index, the same index the leaderboard upload methods use for GameManager's
    /// world list.
    /// </summary>
    public List<Leaderboard> playServicesLeaderboards = new List<Leaderboard>();
    /// <summary>
    /// Mirrors the saved "googleAutoSignIn" setting; GoogleCheck and ToggleSignInStatus rewrite
    /// both together.
    /// </summary>
    private bool autoSignIn;

    /// <summary>
    /// One achievement goal. If both requiresStars and requiresMedals are set, only the star goal
    /// is checked.
    /// </summary>
    [Serializable]
    public class Achievement {
        public string title;
        public string description;
        public string ID;
        public string playServicesId;
        public bool requiresStars;
        public int starsNeeded;
        public bool requiresMedals;
        public int medalsNeeded;
        /// <summary>
        /// Runtime only: restored in Start from the saved "achievementsCompleted" key, and set once
        /// the achievement unlocks.
        /// </summary>
        [HideInInspector]
        public bool completed;
    }

    [Serializable]
    public class Leaderboard {
        public string ID;
    }

    [Serializable]
    public class AchievementBanner {
        public Animator animator;
        public UILabel title;
        public UILabel description;
        public GameObject achievementIcons;
        public GameObject bonusLevelIcons;
    }

    #region Initilazation
    /// <summary>
    /// Assigned in Start, so it stays null for code that runs before this object starts.
    /// </summary>
    public static GameServiceManager Instance { get; private set; }

    void Start() {
        Instance = this;
        if (ES2.Exists("settings?tag=googleAutoSignIn")) {
            autoSignIn = ES2.Load<bool>("settings?tag=googleAutoSignIn");
        } else {
            autoSignIn = false;
        }
        if (autoSignIn) {
            Prime31.PlayGameServices.attemptSilentAuthentication();
        }
        StartCoroutine("GoogleCheck");
        //This is not set in the manifest so we need to set it here
        NoodlePermissionGranter.GrantPermission(NoodlePermissionGranter.NoodleAndroidPermission.WRITE_EXTERNAL_STORAGE);
        for (int i = 0; i < achievements.Count; i++) {
            if (ES2.Exists("achievementsCompleted?tag=" + achievements[i].ID)) {
                achievements[i].completed = true;
            }
        }
        List<GameManager.World> worlds = GameManager.Instance.GetWorlds();
        for (int i = 0; i < worlds.Count; i++) {
            Leaderboard leaderboard = new Leaderboard();
            leaderboard.ID = worlds[i].worldID + "_LEADERBOARD";
            leaderboard.ID = leaderboard.ID.ToUpper();
            leaderboards.Add(leaderboard);
        }
    }

    /// <summary>
    /// Polls once a second for the life of the object. It saves the flag only when it differs from
    /// the sign-in state, so a sign-in or sign-out from any source becomes the auto sign-in choice
    /// for the next launch.
    /// </summary>
    IEnumerator GoogleCheck() {
        bool signin = true;
        while (true) {
            signin = IsSignedIn();
            if (signin && !autoSignIn) {
                autoSignIn = true;
                ES2.Save(autoSignIn, "settings?tag=googleAutoSignIn");
            } else if (!signin && autoSignIn) {
                autoSignIn = false;
                ES2.Save(autoSignIn, "settings?tag=googleAutoSignIn");
            }
            yield return new WaitForSeconds(1f);
        }
    }
    #endregion
    #region Functionality
    //Updates the given achievement's progress and performs the needed actions like unlock it
    // or do nothing incase our ID is wrong
    public void UpdateAchievementProgress(string ID, bool completed) {
        // Unknown IDs give null, and already completed achievements are skipped, so repeated calls
        // never unlock twice.
        Achievement achievement = FindAchievement(ID);
        if (achievement == null || achievement.completed) {
            return;
        }
        if (completed) {
            AchievementCompleted(achievement);
        }
    }

    /// <summary>
    /// Shows a banner only. It is not saved or sent to Play Games. The sentinel ID makes
    /// SetupBanner use the title and description set here.
    /// </summary>
    public void BonusLevelUnlocked() {
        Achievement achievement = new Achievement();
        achievement.completed = true;
        achievement.ID = "BONUSLEVELUNLOCKED";
        achievement.title = Language.Get(bonusLevelID);
        achievement.description = Language.Get(unlockedID);
        // An empty queue means no banner is showing, so this one is displayed at once. Otherwise
        // it waits for BannerShown.
        if (achievementQueue.Count == 0) {
            SetupBanner(achievement);
            achievementQueue.Add(achievement);
        } else {
            achievementQueue.Add(achievement);
        }
    }

    void AchievementCompleted(Achievement achievement) {
        // Saved before anything else, so the next Start marks it completed even if the online
        // unlock is skipped because the player is signed out.
        ES2.Save(true, "achievementsCompleted?tag=" + achievement.ID);
        achievement.completed = true;
        if (IsSignedIn()) {
            Prime31.PlayGameServices.unlockAchievement(achievement.playServicesId, false);
        }
        if (achievementQueue.Count == 0) {
            SetupBanner(achievement);
            achievementQueue.Add(achievement);
        } else {
            achievementQueue.Add(achievement);
        }
    }

    /// <summary>
    /// Progress is a fraction of the goal. At 1 or more it completes instead of reporting.
    /// Otherwise it is sent as a whole percentage: 0.456 becomes 45.
    /// </summary>
    void ReportProgress(Achievement achievement, float progress) {
        //We perform the needed action and return if its full progress
        if (progress >= 1f) {
            AchievementCompleted(achievement);
            return;
        }
        //Report the progress if its not finished
        if (IsSignedIn()) {
            int progressConverted = (int)(progress * 100);
            Prime31.PlayGameServices.incrementAchievement(achievement.playServicesId, progressConverted);
        }
    }

    //Updates the progress stat of all achievements based on worlds and levels
    public void UpdateAchievementProgress() {
        int medalsCollected = GameManager.Instance.GetMedalsCollected();
        int starsCollected = GameManager.Instance.GetStarsCollected();
        for (int i = 0; i < achievements.Count; i++) {
            if (achievements[i].completed) {
                continue;
            }
            Achievement achievement = achievements[i];
            if (achievement.requiresStars) { //Star goal
                ReportProgress(achievements[i], (float)starsCollected / achievement.starsNeeded);
            } else if (achievement.requiresMedals) { //Medal goal
                ReportProgress(achievements[i], (float)medalsCollected / achievement.medalsNeeded);
            }
        }
    }

    /// <summary>
    /// When the uploadAllScores flag is set, it uploads every world once and clears the flag.
    /// Otherwise it uploads just this world and the grand total.
    /// </summary>
    public void UpdateLeaderboardListing(int worldIndex) {
        //Check if we upload all scores i.e. on log in
        if (GameManager.Instance.uploadAllScores) {
            UpdateAllLeaderboards();
            GameManager.Instance.uploadAllScores = false;
        } else {
            List<GameManager.World> worlds = GameManager.Instance.GetWorlds();
            float worldScore = 0;
            float totalScore = 0;
            // Sums level high scores across all worlds. Example: world 1 has levels scoring 100
            // and 200 and world 0 has 50; with worldIndex 1, worldScore is 300 and totalScore is
            // 350. Fractions are cut off by the long cast.
            for (int i = 0; i < worlds.Count; i++) {
                for (int j = 0; j < worlds[i].levels.Count; j++) {
                    totalScore += worlds[i].levels[j].highScore;
                    if (i == worldIndex) {
                        worldScore += worlds[i].levels[j].highScore;
                    }
                }
            }
            //Report world leaderboard
            if (IsSignedIn()) {
                Prime31.PlayGameServices.submitScore(playServicesLeaderboards[worldIndex].ID, (long)worldScore, string.Empty);
                //Report total leaderboard
                Prime31.PlayGameServices.submitScore("YOUR_TOTAL_LEADERBOARD_ID", (long)totalScore, string.Empty);
            }
        }
    }

    /// <summary>
    /// Same sums as UpdateLeaderboardListing, submitting one score per world in world order and
    /// then the total.
    /// </summary>
    public void UpdateAllLeaderboards() {
        List<GameManager.World> worlds = GameManager.Instance.GetWorlds();
        float total = 0;
        for (int i = 0; i < worlds.Count; i++) {
            float worldScore = 0;
            //World score
            for (int j = 0; j < worlds[i].levels.Count; j++) {
                //Total score
                total += worlds[i].levels[j].highScore;
                worldScore += worlds[i].levels[j].highScore;
            }
            //Report world leaderboard
            if (IsSignedIn()) {
                Prime31.PlayGameServices.submitScore(playServicesLeaderboards[i].ID, (long)worldScore, string.Empty);
            }
        }
        if (IsSignedIn()) {
            Prime31.PlayGameServices.submitScore("YOUR_TOTAL_LEADERBOARD_ID", (long)total, string.Empty);
        }
    }

    public void OpenAchievementList() {
        if (IsSignedIn()) {
            Prime31.PlayGameServices.showAchievements();
        } else {
            Prime31.PlayGameServices.authenticate();
        }
    }

    public void OpenLeaderboard() {
        if (IsSignedIn()) {
            Prime31.PlayGameServices.showLeaderboards();
        } else {
            Prime31.PlayGameServices.authenticate();
        }
    }

    /// <summary>
    /// The flag is saved before authentication finishes. If sign-in fails, GoogleCheck sees the
    /// mismatch within a second and saves false.
    /// </summary>
    public void ToggleSignInStatus() {
        if (!IsSignedIn()) {
            Prime31.PlayGameServices.authenticate();
            autoSignIn = true;
        } else {
            Prime31.PlayGameServices.signOut();
            autoSignIn = false;
        }
        ES2.Save(autoSignIn, "settings?tag=googleAutoSignIn");
    }

    public bool IsSignedIn() {
        // Any exception from the plugin counts as signed out, so callers need no error handling.
        try {
            return Prime31.PlayGameServices.isSignedIn();
        } catch (Exception e) {
            return false;
        }
    }

    //Banner
    public void BannerShown() {
        achievementBanner.animator.SetBool("Activate", false);
        achievementQueue.RemoveAt(0);
        if (achievementQueue.Count != 0) {
            SetupBanner(achievementQueue[0]);
        }
    }

    private void SetupBanner(Achievement achievement) {
        // Forcing the Deactivated state first makes the animation replay from the start, even when
        // a banner follows straight after another.
        achievementBanner.animator.Play("Deactivated");
        achievementBanner.animator.SetBool("Activate", true);
        bool notBonus = (achievement.ID != "BONUSLEVELUNLOCKED");
        if (notBonus) {
            achievementBanner.title.text = Language.Get(achievementID);
            // For a real achievement, the description is the localized key built from its ID; for
            // example, "STARS_50" looks up "STARS_50_TITLE".
            achievementBanner.description.text = Language.Get((achievement.ID + "_TITLE"));
        } else {
            achievementBanner.title.text = achievement.title;
            achievementBanner.description.text = achievement.description;
        }
        // Exactly one icon set is shown: achievement icons normally, bonus-level icons for the
        // bonus sentinel.
        achievementBanner.achievementIcons.SetActive(notBonus);
        achievementBanner.bonusLevelIcons.SetActive(!notBonus);
        MasterAudio.PlaySound(achievementCompletedID);
    }
    #endregion
    #region Utility
    //This function returns the achievement struct searched for by the given ID string
    private Achievement FindAchievement(string ID) {
        // Linear search that returns the first exact, case-sensitive ID match, or null.
        for (int i = 0; i < achievements.Count; i++) {
            //Return the wanted achievement
            if (ID == achievements[i].ID) {
                return achievements[i];
            }
        }
        //Return empty in case we didn't find what we wanted
        return null;
    }
    #endregion
}
