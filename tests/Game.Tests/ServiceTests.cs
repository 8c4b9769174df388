/*
 * Drives the game through the engine loop and checks what it does with services. These include ad
 * loads counted in the recorded Android call log, rewarded videos against timed level locks,
 * Escape and quit handling, the rate prompt, achievements with their banner, sign-in and
 * leaderboard reporting, scheduled notifications and the news client. Each test starts with
 * StartGame, advances simulated time with EngineLoop.Run or Step, and reads state back from scene
 * objects, ES2 saves or the fakes' counters. Restart followed by StartGame checks which state
 * outlives a relaunch.
 */
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using Prime31;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
	/// <summary>
	/// Counts exact matches in the call log, so each assertion compares a running total: a call
	/// made earlier in the same test still counts.
	/// </summary>
	static int Calls(string call) => AndroidJavaObject.calls.Count(c => c == call);
	/// <summary>
	/// Returns the ID of the first Popup under the UI object, or null when none is open; tests use
	/// null to mean every popup has closed.
	/// </summary>
	static string Popup => GameObject.Find("UI").GetComponentsInChildren<Popup>().FirstOrDefault()?.popupID;
	static GameManager Game => GameManager.Instance;


	/// <summary>
	/// Opens a popup through UIManager and lets one simulated second pass before checking it is the
	/// popup now found, so a test starts from a known open popup.
	/// </summary>
	static void PopIn(string popupID)
	{
		UIManager.Instance.PopIn(popupID);
		EngineLoop.Run(1f);
		Assert.Equal(popupID, Popup);
	}

	// completes a level as the gameplay manager reports it
	static void Complete(string levelID, int stars, int score, bool medal)
	{
		// Builds the world ID from the level ID's sixth character: "World1_Level_01" gives
		// "World_01". This holds only for single-digit world numbers.
		Game.currentWorldID = "World_0" + levelID.Substring(5, 1);
		Game.currentLevelID = levelID;
		Game.LevelCompleted(stars, score, medal);
	}

	[Fact]
	public void InterstitialsOnFirstMainMenuPauseAndEndScreenBannerOnEndScreen()
	{
		StartGame();
		// One interstitial loads at startup. The round trip to Options and back to the main menu
		// must not load another, so the count is still 1 afterwards.
		Assert.Equal(1, Calls("loadInterstitialAd(0)"));
		BackgroundManager background = GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
		background.MoveToPosition("Options");
		EngineLoop.Run(4f);
		background.MoveToPosition("MainMenu");
		EngineLoop.Run(4f);
		Assert.Equal(1, Calls("loadInterstitialAd(0)"));

		Scenes.OpenLevel("World1_Level_02");
		EngineLoop.Run(4f);
		Click("Ingame_Pause");
		// Opening the pause menu loads the second interstitial.
		Assert.Equal(2, Calls("loadInterstitialAd(0)"));
		Click("Pause_Play");
		// CordReachedExit ends the level without playing it. Three seconds lets the end screen
		// appear with the third interstitial and one banner.
		Game.gameplayManager.CordReachedExit();
		EngineLoop.Run(3f);
		Assert.Equal(3, Calls("loadInterstitialAd(0)"));
		Assert.Equal(1, Calls("loadBannerAd(-1)"));
		NoErrors();
	}

	[Fact]
	public void RewardedVideoShortensTheTimedLockUntilPlayNow()
	{
		StartGame();
		Game.UnlockAllWorldsAndLevels();
		// as the level select does for a level still locked by time
		Game.currentWorldID = "World_02";
		Game.unlockTimeLevelID = "World2_Level_01";
		PopIn("GetPremium");
		Popup_GetPremium popup = UnityEngine.Object.FindObjectOfType<Popup_GetPremium>();
		Assert.Equal("Get premium", popup.title.text);
		// A world-2 first level waits 60 minutes, so the label starts at 59 min and the fill is
		// near 0.
		Assert.StartsWith("59 min", popup.timeLabel.text);
		Assert.InRange(popup.lockFill.fillAmount, 0f, 0.05f);
		Assert.Equal("Watch a video: -30 min", popup.videoButtonLabel.text);
		Assert.Equal("未开放", popup.premiumButtonLabel.text);

		Click("UI/GetPremium/Button_Video");
		// The video takes 30 minutes off: 60 − 30 leaves 29 min shown, and the fill of about 0.5
		// means 30 of the 60 minutes are covered.
		Assert.StartsWith("29 min", popup.timeLabel.text);
		Assert.InRange(popup.lockFill.fillAmount, 0.45f, 0.55f);
		// The reward amount of 30 is also saved under the ads rewardAmount tag.
		Assert.Equal(30f, ES2.Load<float>("ads?tag=rewardAmount"));
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Assert.True(popup.waitingAnimator.GetBool("Waiting"));

		// A second video covers the remaining 29 minutes, so the level is time-unlocked and the
		// waiting animation stops.
		Click("UI/GetPremium/Button_Video");
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Assert.False(popup.waitingAnimator.GetBool("Waiting"));
		// PlayNow makes this the current level and activates the load screen.
		Click("UI/GetPremium/Button_PlayNow", 0.1f);
		Assert.Equal("World2_Level_01", Game.currentLevelID);
		Assert.True(GameObject.Find("LoadScreen").GetComponent<Animator>().GetBool("active"));

		// the shortened lock was saved
		Restart();
		StartGame();
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
		// Only the shortened lock changed; the next level keeps its own wait.
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_02"));
	}

	[Fact]
	public void WaitTimesAndRewardsComeFromWorldTimesOrTheDefault()
	{
		StartGame();
		DateTime before = DateTime.UtcNow;
		Game.UnlockAllWorldsAndLevels();
		var world2 = Game.worlds[1].levels;
		// The window of 59.9 to 60.1 minutes is measured from a time taken before
		// UnlockAllWorldsAndLevels ran.
		Assert.InRange((world2[0].unlockTimeStamp - before).TotalMinutes, 59.9, 60.1);
		// a level missing from worldTimes waits the default 10 minutes
		Assert.InRange((world2[1].unlockTimeStamp - before).TotalMinutes, 9.9, 10.1);
		// World 1's levels carry no wait: their stamps already lie in the past.
		Assert.True(Game.worlds[0].levels[1].unlockTimeStamp < before);

		// the default reward, and a lightbulb video credits a lightbulb without touching the lock
		Game.currentWorldID = "World_02";
		Game.unlockTimeLevelID = "World2_Level_02";
		Assert.Equal(10f, AdManager.Instance.GetRewardAmount());
		AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.lightbulb);
		// One frame is stepped so the video's reward is applied before the checks.
		EngineLoop.Step();
		Assert.Equal(1m, Unibiller.GetCurrencyBalance("solutions"));
		Assert.InRange((world2[1].unlockTimeStamp - before).TotalMinutes, 9.9, 10.1);
		AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.time);
		EngineLoop.Step();
		// The time video takes the 10-minute default reward off this level's 10-minute wait, which
		// leaves the stamp at about the starting time.
		Assert.InRange((world2[1].unlockTimeStamp - before).TotalMinutes, -0.1, 0.1);
		Assert.Equal(1m, Unibiller.GetCurrencyBalance("solutions"));
	}

	[Fact]
	public void EscapeOnTheMainMenuQuitsUnlessAPopupIsOpen()
	{
		StartGame();
		PopIn("CheckConnection");
		// With a popup open, Escape closes that popup instead of quitting.
		Key(KeyCode.Escape);
		Assert.Null(Popup);
		Assert.False(Application.isQuitting);

		PopIn("ReallyQuit");
		Click("UI/ReallyQuit/Button_Stay");
		Assert.Null(Popup);
		Assert.False(Application.isQuitting);

		// With nothing open, one Escape press calls the native exitGame once and marks the
		// application as quitting.
		Input.PressKey(KeyCode.Escape);
		EngineLoop.Step();
		Assert.Equal(1, Calls("exitGame()"));
		Assert.True(Application.isQuitting);
	}

	[Fact]
	public void RatePopupLaterNoThanksAndRate()
	{
		StartGame();
		// The rate popup is reached through the debug menu's Rate button.
		PopIn("DebugMenu");
		Click("UI/DebugMenu/Button_Rate");
		Assert.Equal("RateMyGame", Popup);
		Click("UI/RateMyGame/Button_Later");
		Assert.Null(Popup);
		// Later stores a time 24 hours ahead as DateTime binary under rateTime. The window allows
		// for the test's own run time.
		Assert.InRange((DateTime.FromBinary(ES2.Load<long>("settings?tag=rateTime")) - DateTime.UtcNow).TotalHours, 23.9, 24.1);
		Assert.False(Game.hasRatedThisVersion);

		PopIn("RateMyGame");
		Click("UI/RateMyGame/Button_NoThanks");
		// No thanks marks this version rated without opening the review page.
		Assert.True(ES2.Load<bool>("settings?tag=hasRatedThisVersion"));
		Assert.Equal(0, EtceteraAndroid.reviewPageRequests);
		PopIn("RateMyGame");
		// Rate opens the review page once and closes the popup.
		Click("UI/RateMyGame/Button_Rate");
		Assert.Equal(1, EtceteraAndroid.reviewPageRequests);
		Assert.Null(Popup);
		NoErrors();
	}

	[Fact]
	public void CreditsLogoCompletesAnAchievementOnceWithItsBanner()
	{
		StartGame();
		Click("MenuBackground/MainMenu/Button_Options", 4f);
		Player.Click("MenuBackground/OptionsMenu/Button_Credits");
		EngineLoop.Run(1f);
		Animator banner = GameObject.Find("UI/AchievementBanner").GetComponent<Animator>();
		// The banner is still inactive one second after the logo tap and active after two, so it
		// appears with a delay.
		Click("UI/Credits/Logo", 1f);
		Assert.False(banner.GetBool("Activate"));
		EngineLoop.Run(1f);
		Assert.True(banner.GetBool("Activate"));
		Assert.Equal("Achievement unlocked", GameObject.Find("UI/AchievementBanner/Title").GetComponent<UILabel>().text);
		Assert.Equal("Read the credits", GameObject.Find("UI/AchievementBanner/Description").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("UI/AchievementBanner/AchievementIcons").activeSelf);
		Assert.Contains("sfx_achievement_completed", MasterAudio.playedSounds);
		Assert.True(ES2.Exists("achievementsCompleted?tag=ACHIEVEMENT_CREDITS"));
		// Three more seconds and the banner has left.
		EngineLoop.Run(3f);
		Assert.False(banner.GetBool("Activate"));

		// a completed achievement shows no second banner, now or after a restart
		Click("UI/Credits/Logo", 3f);
		Assert.False(banner.GetBool("Activate"));
		Restart();
		StartGame();
		// After a restart, reporting the completed achievement again, or an unknown ID, raises no
		// banner, and NoErrors shows neither logs an error.
		GameServiceManager.Instance.UpdateAchievementProgress("ACHIEVEMENT_CREDITS", true);
		GameServiceManager.Instance.UpdateAchievementProgress("NO_SUCH_ACHIEVEMENT", true);
		Assert.False(GameObject.Find("UI/AchievementBanner").GetComponent<Animator>().GetBool("Activate"));
		NoErrors();
	}

	[Fact]
	public void SignedInPlayerGetsProgressScoresAndQueuedBanners()
	{
		// Saving googleAutoSignIn before StartGame makes the game sign in at launch.
		ES2.Save(true, "settings?tag=googleAutoSignIn");
		StartGame();
		Assert.True(PlayGameServices.isSignedIn());
		Complete("World1_Level_01", 3, 1200, false);
		// 3 of the 6 stars: half way
		Assert.Equal(50, PlayGameServices.achievementSteps["gps_stars"]);
		Assert.Equal(1200, PlayGameServices.scores["gps_world1"]);

		// the medal unlocks the bonus level and the medal achievement: two banners, one after the other
		Complete("World1_Level_02", 2, 800, true);
		// The total leaderboard gets the sum of both levels' scores: 1200 + 800 = 2000.
		Assert.Equal(2000, PlayGameServices.scores["YOUR_TOTAL_LEADERBOARD_ID"]);
		Assert.Contains("gps_medal", PlayGameServices.unlockedAchievements);
		EngineLoop.Run(1f);
		Assert.Equal("Bonus level", GameObject.Find("UI/AchievementBanner/Title").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("UI/AchievementBanner/BonusLevelIcons").activeSelf);
		// After 2.5 more seconds, the medal banner has replaced the bonus-level banner.
		EngineLoop.Run(2.5f);
		Assert.Equal("Collect a medal", GameObject.Find("UI/AchievementBanner/Description").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("UI/AchievementBanner").GetComponent<Animator>().GetBool("Activate"));
		// 1-3's star makes six: that banner follows when the medal's has left
		Complete("World1_Level_03", 1, 500, false);
		EngineLoop.Run(3f);
		// Stars so far: 3 + 2 + 1 = 6.
		Assert.Equal("Collect 6 stars", GameObject.Find("UI/AchievementBanner/Description").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("UI/AchievementBanner").GetComponent<Animator>().GetBool("Activate"));

		// signing out is remembered within a second
		GameServiceManager.Instance.ToggleSignInStatus();
		// The 1.5 s run leaves time for the sign-out to be saved before Restart.
		EngineLoop.Run(1.5f);
		Restart();
		StartGame();
		Assert.False(PlayGameServices.isSignedIn());
		NoErrors();
	}

	[Fact]
	public void PushMessagesForTimeLockedLevelsStaticMessagesAndSeasons()
	{
		StartGame();
		// Unlocking everything starts the timed locks that the notifications are built from.
		Game.UnlockAllWorldsAndLevels();
		// the host's halloween starts in three weeks
		Complete("World1_Level_01", 3, 1000, false);
		var seconds = EtceteraAndroid.scheduledNotifications.Select(n => n.secondsFromNow).ToList();
		// 2-1, 2-2, 2-3 and the social entry's level (unlocked with the rest), the static message, the season
		Assert.Equal(6, seconds.Count);
		// The first notification is 2-1's 60-minute wait (3600 s) and the second is 2-2's
		// 10-minute default (600 s). Each range allows for elapsed seconds.
		Assert.InRange(seconds[0], 3590, 3600);
		Assert.InRange(seconds[1], 590, 600);
		// Index 4 is the static message three days out, and index 5 is the season, between 20 and
		// 21 days away.
		Assert.InRange(seconds[4], 3 * 86400 - 1, 3 * 86400);
		Assert.InRange(seconds[5], 20 * 86400, 21 * 86400);
		Assert.Equal("A new level is unlocked!", EtceteraAndroid.scheduledNotifications[0].title);

		// premium players get no level messages; the old ones are cancelled
		Game.premiumPurchased = true;
		Complete("World1_Level_01", 3, 1000, false);
		// With premium, only the static message and the season remain, and the static message
		// comes first.
		Assert.Equal(2, EtceteraAndroid.scheduledNotifications.Count);
		Assert.Equal("The popcorn is waiting for you!", EtceteraAndroid.scheduledNotifications[0].title);
		NoErrors();
	}

	[Fact]
	public void NewsCreativeAfterStartAndSessionOnResume()
	{
		StartGame();
		// One creative is shown at start but no session is counted. Losing focus adds none; only
		// regaining focus starts one.
		Assert.Equal(1, NoodleNewsClient.creativesShown);
		Assert.Equal(0, NoodleNewsClient.sessionsStarted);
		Scenes.Focus(false);
		Assert.Equal(0, NoodleNewsClient.sessionsStarted);
		Scenes.Focus(true);
		Assert.Equal(1, NoodleNewsClient.sessionsStarted);
		Assert.Equal("google", NoodleNewsClient.store);
		Assert.False(NoodleNewsClient.trackingAllowed);
		NoErrors();
	}
}
