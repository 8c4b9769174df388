// Saved progress: GameManager's numbering, star/medal/world unlocks and the free version's timed level lock,
// run through the real start-up, the level end's LevelCompleted and a restart that loads the saves back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : GameTest
{
	/// <summary>
	/// Level indexes worlds and levels by zero-based position, so Level(1, 0) is World2_Level_01.
	/// </summary>
	static GameManager Game => GameManager.Instance;
	static GameManager.Level Level(int world, int level) => Game.worlds[world].levels[level];
	/// <summary>
	/// Positive while a timed lock lasts and negative once its timestamp has passed, measured
	/// against UtcNow.
	/// </summary>
	static double MinutesLeft(GameManager.Level level) => (level.unlockTimeStamp - DateTime.UtcNow).TotalMinutes;

	/// <summary>The level select picks the world and level; the end screen reports the run.</summary>
	static void Complete(string worldID, string levelID, int stars, int score, bool medal = false)
	{
		// Sets the current world and level the way the level select would, reports the result, and
		// runs one engine frame before the caller asserts.
		Game.currentWorldID = worldID;
		Game.currentLevelID = levelID;
		Game.LevelCompleted(stars, score, medal);
		EngineLoop.Step();
	}

	/// <summary>The UI scene's achievement banner, which shows "bonus level unlocked", where the scene lacks it.</summary>
	static void NeedBanner()
	{
		GameServiceManager.AchievementBanner banner = GameServiceManager.Instance.achievementBanner;
		// Does nothing when the banner already has an animator. Otherwise it builds the animator,
		// with the title and description labels and both icon objects as its children.
		if (banner.animator != null) return;
		banner.animator = Scenes.Add<Animator>("AchievementBanner");
		banner.title = Scenes.Add<UILabel>("Title", banner.animator.transform);
		banner.description = Scenes.Add<UILabel>("Description", banner.animator.transform);
		banner.achievementIcons = Scenes.Obj("AchievementIcons", banner.animator.transform);
		banner.bonusLevelIcons = Scenes.Obj("BonusLevelIcons", banner.animator.transform);
	}

	static void Reload()
	{
		// The start-up after the restart reads the saves again, which is how each test checks what
		// was written.
		Restart();
		StartGame();
	}

	[Fact]
	public void StartNumbersTheLevelsAndOpensOnlyTheFirst()
	{
		StartGame();
		List<GameManager.World> worlds = Game.worlds;
		// Bonus levels get their own numbering, so world 1's fourth level is numbered "1".
		Assert.Equal(new[] { "World_01", "World_02", "World_03" }, worlds.Select(w => w.worldID));
		Assert.Equal(new[] { "World1_Level_01", "World1_Level_02", "World1_Level_03", "World1_BonusLevel_01" }, worlds[0].levels.Select(l => l.levelID));
		Assert.Equal(new[] { "1", "2", "3", "1" }, worlds[0].levels.Select(l => l.levelNumber));
		Assert.Equal("World2_Level_03", worlds[1].levels[2].levelID);
		Assert.Equal(1, worlds[0].bonusLevelCount);
		Assert.Equal(24, Game.GetTotalStars());
		Assert.Equal(6, Game.GetTotalMedals());
		Assert.Equal(3, worlds[0].totalMedals);
		Assert.Equal(new[] { true, false, false, false }, worlds[0].levels.Select(l => l.unlocked));
		Assert.False(worlds[1].unlocked);
		Assert.False(Level(1, 0).unlocked);
		// Only the first level passes the timed check; a locked level fails it as well.
		Assert.True(Game.IsLevelTimeUnlocked("World1_Level_01"));
		Assert.False(Game.IsLevelTimeUnlocked("World1_Level_02"));
		NoErrors();
	}

	[Fact]
	public void TenthLevelsKeepTheirWorldInTheirIds()
	{
		// Pads worlds 1 and 2 to 11 levels each before start. World 1 keeps its bonus level at
		// index 3, so its tenth regular level sits at index 10, while World2_Level_10 sits at
		// index 9.
		Scenes.RegisterUpdatedWorlds(worlds =>
		{
			for (int w = 0; w < 2; w++)
				while (worlds[w].levels.Count < 11) worlds[w].levels.Add(new GameManager.Level { levelName = "More", medal = new GameManager.Medal() });
		});
		StartGame();
		Assert.Equal("World1_Level_10", Level(0, 10).levelID);
		Assert.Equal("World2_Level_10", Level(1, 9).levelID);
		// GetLevel returns the same object when given the two-digit id.
		Assert.Same(Level(1, 9), Game.GetLevel("World2_Level_10"));
		NoErrors();
	}

	[Fact]
	public void CompletingALevelKeepsItsBestRunAndOpensTheNext()
	{
		StartGame();
		// A two-star run opens only the next level.
		Complete("World_01", "World1_Level_01", 2, 500);
		Assert.True(Level(0, 1).unlocked);
		Assert.False(Level(0, 2).unlocked);

		// Best stars and best score are kept separately. A 1-star, 300 run leaves 2 stars and 500,
		// and a 1-star, 700 run raises only the high score. GetStarsCollected counts best stars
		// only.
		Complete("World_01", "World1_Level_01", 1, 300);
		Assert.Equal(2, Level(0, 0).collectedStars);
		Assert.Equal(500, Level(0, 0).highScore);
		Complete("World_01", "World1_Level_01", 1, 700);
		Assert.Equal(2, Level(0, 0).collectedStars);
		Assert.Equal(700, Level(0, 0).highScore);
		Assert.Equal(2, Game.GetStarsCollected());
		NoErrors();

		// After the reload the stars, high score and unlocks come back from the saves, and the
		// world's star sum is rebuilt.
		Reload();
		Assert.Equal(2, Level(0, 0).collectedStars);
		Assert.Equal(700, Level(0, 0).highScore);
		Assert.Equal(new[] { true, true, false, false }, Game.worlds[0].levels.Select(l => l.unlocked));
		Assert.Equal(2, Game.worlds[0].collectedStars);
		Assert.Equal(2, Game.GetStarsCollected());
	}

	[Fact]
	public void EnoughStarsOpenTheNextWorldBehindAWaitThatAVideoShortens()
	{
		StartGame();
		// Three plus two stars are not enough. Raising the second level to three makes six, which
		// opens world 2 and only its first level, behind a wait of about 60 minutes.
		Complete("World_01", "World1_Level_01", 3, 100);
		Complete("World_01", "World1_Level_02", 2, 100);
		Assert.False(Game.worlds[1].unlocked);
		Complete("World_01", "World1_Level_02", 3, 100);
		Assert.True(Game.worlds[1].unlocked);
		Assert.True(Level(1, 0).unlocked);
		Assert.False(Level(1, 1).unlocked);
		Assert.InRange(MinutesLeft(Level(1, 0)), 59.9, 60.0);
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));

		// the locked level's button: the GetPremium popup counts down to its time, and a video takes 30 minutes off
		Game.currentWorldID = "World_02";
		// GetCurrentUnlockTime reads the timestamp of the level named by unlockTimeLevelID. The
		// rewarded video of type time then cuts the remaining wait from about 60 to about 30
		// minutes.
		Game.unlockTimeLevelID = "World2_Level_01";
		Assert.Equal(Level(1, 0).unlockTimeStamp, Game.GetCurrentUnlockTime());
		AdManager.Instance.PlayVideoAd(AdManager.RewardedVideoType.time);
		EngineLoop.Run(0.1f);
		Assert.InRange(MinutesLeft(Level(1, 0)), 29.9, 30.0);
		NoErrors();

		Reload();
		Assert.True(Game.worlds[1].unlocked);
		Assert.Equal(6, Game.GetStarsCollected());
		// The shortened wait is saved: about 30 minutes remain after the reload.
		Assert.InRange(MinutesLeft(Level(1, 0)), 29.8, 30.0);
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Game.unlockTimeLevelID = "World2_Level_01";
		// Moving the unlock time 31 minutes earlier takes the roughly 30 minutes left below zero,
		// so the level counts as time-unlocked.
		Game.UpdateCurrentUnlockTime(-31f);
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));

		// the next level of a later world waits too: AdManager's 10 minutes for it
		Complete("World_02", "World2_Level_01", 1, 10);
		Assert.Equal(1, Game.lastPlayedWorld);
		Assert.True(Level(1, 1).unlocked);
		Assert.InRange(MinutesLeft(Level(1, 1)), 9.9, 10.0);
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_02"));
		NoErrors();
	}

	[Fact]
	public void AMedalOpensTheBonusLevelAndStays()
	{
		StartGame();
		// Three one-star runs without a medal open no bonus level and count no medals.
		Complete("World_01", "World1_Level_01", 1, 100);
		Complete("World_01", "World1_Level_02", 1, 100);
		Complete("World_01", "World1_Level_03", 1, 100);
		Assert.False(Level(0, 3).unlocked);
		Assert.Equal(0, Game.GetMedalsCollected());

		// The banner is built first because the medal run opens the bonus level.
		NeedBanner();
		Complete("World_01", "World1_Level_02", 1, 50, true);
		Assert.True(Level(0, 3).unlocked);
		Assert.Equal(1, Game.GetMedalsCollected());
		Assert.Equal(1, Game.worlds[0].collectedMedals);
		// The bonus level is not behind the timed lock.
		Assert.True(Game.IsLevelTimeUnlocked("World1_BonusLevel_01"));
		// A later run without a medal leaves the collected medal in place.
		Complete("World_01", "World1_Level_02", 1, 50);
		Assert.True(Level(0, 1).medalCollected);
		NoErrors();

		Reload();
		Assert.True(Level(0, 1).medalCollected);
		Assert.True(Level(0, 3).unlocked);
		Assert.Equal(1, Game.GetMedalsCollected());
	}

	[Fact]
	public void ABoughtWorldOrPremiumLiftsTheTimedLock()
	{
		StartGame();
		Complete("World_01", "World1_Level_01", 3, 100);
		Complete("World_01", "World1_Level_02", 3, 100);
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
		// the store's word, in the test only: world 2 bought, then all worlds
		string store = TransactionManager.Instance.uniqueID;
		Unibiller.boughtInTest.Add(store + "world3");
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Unibiller.boughtInTest.Add(store + "world2");
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Unibiller.boughtInTest.Clear();
		// unlockallworlds lifts the lock for any world 2 level, and clearing the purchases brings
		// the lock back.
		Unibiller.boughtInTest.Add(store + "unlockallworlds");
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_02"));
		Unibiller.boughtInTest.Clear();
		Assert.False(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Game.premiumPurchased = true; // what a premium purchase sets (paid, in the test only)
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));

		Reload();
		// premiumPurchased is read back after the restart. With it set, a newly opened level gets
		// an unlock timestamp that is already in the past.
		Assert.True(Game.premiumPurchased);
		Assert.True(Game.IsLevelTimeUnlocked("World2_Level_01"));
		Complete("World_02", "World2_Level_01", 1, 10);
		Assert.True(Level(1, 1).unlocked);
		Assert.True(Level(1, 1).unlockTimeStamp < DateTime.UtcNow);
		NoErrors();
	}

	[Fact]
	public void AnUpdateThatAddsAWorldOpensItAtStartForEnoughStars()
	{
		StartGame();
		Complete("World_01", "World1_Level_01", 3, 100);

		Restart();
		// Inserts a third world, needing 3 stars, before the last entry, so it becomes World_03.
		// The one 3-star run saved earlier is enough for start-up to open it and its first level
		// behind a 10-minute wait, while world 2 stays locked. The two added levels raise the star
		// total from 24 to 30.
		Scenes.RegisterUpdatedWorlds(worlds => worlds.Insert(worlds.Count - 1, new GameManager.World
		{
			worldName = "World 3", starsToUnlock = 3, levels = new List<GameManager.Level>
			{
				new GameManager.Level { levelName = "First", medal = new GameManager.Medal() },
				new GameManager.Level { levelName = "Second", medal = new GameManager.Medal() },
			},
		}));
		StartGame();
		Assert.Equal("World_03", Game.worlds[2].worldID);
		Assert.Equal(30, Game.GetTotalStars());
		Assert.False(Game.worlds[1].unlocked);
		Assert.True(Game.worlds[2].unlocked);
		Assert.True(Level(2, 0).unlocked);
		Assert.False(Level(2, 1).unlocked);
		Assert.InRange(MinutesLeft(Level(2, 0)), 9.9, 10.0);
		NoErrors();
	}

	[Fact]
	public void SettingsAndCountersSurviveARestartAndAnUpdateResetsTheVersionOnes()
	{
		StartGame();
		// A first start counts one session overall and one for this version, and records the
		// running version number.
		Assert.Equal(1, Game.sessionCount);
		Assert.Equal(1, Game.versionSessionCount);
		Assert.Equal(Game.versionNumber, Game.currentGameVersion);
		DateTime rateTime = DateTime.UtcNow.AddHours(5);
		Game.gameAudio = false;
		Game.freeSolutionsAccuired = 1;
		Game.hasRatedThisVersion = true;
		Game.rateTime = rateTime;

		Reload();
		Assert.Equal(2, Game.sessionCount);
		Assert.Equal(2, Game.versionSessionCount);
		Assert.False(Game.gameAudio);
		// Audio saved as off is applied at start as a master volume of 0.
		Assert.Equal(0f, DarkTonic.MasterAudio.MasterAudio.MasterVolumeLevel);
		Assert.Equal(1, Game.freeSolutionsAccuired);
		Assert.True(Game.hasRatedThisVersion);
		Assert.Equal(rateTime, Game.rateTime);

		// saves left by an older version: the version's counters start again, rating is asked a day later
		Game.currentGameVersion = Game.versionNumber - 0.1f;
		Reload();
		Assert.Equal(3, Game.sessionCount);
		Assert.Equal(1, Game.versionSessionCount);
		Assert.Equal(Game.versionNumber, Game.currentGameVersion);
		Assert.False(Game.hasRatedThisVersion);
		Assert.InRange((Game.rateTime - DateTime.UtcNow).TotalHours, 23.9, 24.0);
		NoErrors();
	}

	[Fact]
	public void AnUnknownLevelChangesNothing()
	{
		StartGame();
		// World1_Level_09 is not among the levels. Completing it counts no stars, unlocks nothing
		// and writes no save file whose name starts with "world".
		Complete("World_01", "World1_Level_09", 3, 100);
		Assert.Equal(0, Game.GetStarsCollected());
		Assert.False(Level(0, 1).unlocked);
		Assert.Empty(Directory.GetFiles(saveFolder, "world*"));
		Assert.Null(Game.GetLevel("World1_Level_09"));
		Assert.False(Game.IsLevelTimeUnlocked("World1_Level_09"));

		Game.unlockTimeLevelID = "World1_Level_09";
		// For an unknown id the current unlock time is within the last minute of now, and shifting
		// it still writes no world file.
		Assert.InRange((Game.GetCurrentUnlockTime() - DateTime.UtcNow).TotalMinutes, -1.0, 0.0);
		Game.UpdateCurrentUnlockTime(-30f);
		Assert.Empty(Directory.GetFiles(saveFolder, "world*"));
		NoErrors();
	}
}
