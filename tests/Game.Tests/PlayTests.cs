// Playing a level: loading it (and the first level's intro), dragging the tongue to the popcorn through
// stars, the end screen's score and what it saves, pause and restart, and a tongue held at its cordLength.
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	/// <summary>
	/// Returns the first tongue held by the "_CordManager" object, so every caller assumes the
	/// level has at least one tongue.
	/// </summary>
	static CordManager.Cords Tongue() => GameObject.Find("_CordManager").GetComponent<CordManager>().GetTongues()[0];
	/// <summary>
	/// GameObject.Find only returns active objects, so an inactive button counts as not shown.
	/// </summary>
	static bool Shown(string name) => GameObject.Find(name) != null;

	/// <summary>
	/// Gives the level 2.5 seconds of simulated time to load. Finding the pause button is the sign
	/// that the gameplay UI is up.
	/// </summary>
	static void Open(string levelId)
	{
		Scenes.OpenLevel(levelId);
		EngineLoop.Run(2.5f);
		Assert.True(Shown("Ingame_Pause"));
	}

	// where the handle hangs on its spring below the mouth, for the player to take
	static readonly Vector2 Rest = Scenes.StandardMouth + new Vector2(0, -0.65f);

	// puts the finger on the handle where it rests, drags it over the frames and holds it there; false: keeps holding
	static void DragTongue(Vector2 to, int frames = 120, bool release = true)
	{
		Vector2 from = Rest;
		// Precondition: the handle must already hang within 0.1 units of Rest. A touch that starts
		// away from it leaves the tongue alone, as the popcorn test shows.
		Assert.InRange(Vector2.Distance(Tongue().handleTransform.position, from), 0f, 0.1f);
		Player.Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		// Runs 30 frames past the drag length. From i = frames on, t is 1 or more and Vector2.Lerp
		// clamps it, so with frames 120 the finger sits at the target for the last 31 of 150 Moved
		// frames.
		for (int i = 1; i <= frames + 30; i++)
		{
			Player.Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			EngineLoop.Step();
		}
		// With release false the finger stays down, so the caller can inspect the tongue while it
		// is still held.
		if (!release) return;
		Player.Touch(to, TouchPhase.Ended);
		EngineLoop.Step();
	}

	[Fact]
	public void LevelSelectLoadsTheLevelAndTheFirstLevelItsIntro()
	{
		StartGame();
		Open("World1_Level_02");
		// Skip(3) drops the three scenes loaded before the level was opened. The level, its world
		// background and the Gameplay scene then follow in that order.
		Assert.Equal(new[] { "World1_Level_02", "World_01_SD", "Gameplay" }, EngineLoop.LoadedScenes.Skip(3));
		Assert.Equal("1-2", GameObject.Find("LevelLabel").GetComponent<UILabel>().text);
		Assert.Equal(GameplayState.play, GameManager.Instance.gameplayManager.GetState());
		Assert.Equal(CordManager.CordState.waiting, Tongue().cordState);
		Assert.True(UIManager.Instance.camerasEnabled);
		NoErrors();

		// Starts again from a fresh start-up before opening the first level, which loads its intro
		// scene rather than the level.
		Restart();
		StartGame();
		Scenes.OpenLevel("World1_Level_01");
		EngineLoop.Run(2f);
		Assert.Equal("Intro_SD", EngineLoop.LoadedScenes.Last());
		// A one-second tap leaves the intro showing; only the touch held for 2.2 seconds and then
		// released moves on. After that, Skip(4) accounts for the intro scene ahead of the level's
		// three scenes.
		Player.Tap(Vector2.zero, 1f);
		EngineLoop.Run(2f);
		Assert.Equal("Intro_SD", EngineLoop.LoadedScenes.Last());
		Player.Touch(Vector2.zero, TouchPhase.Began);
		EngineLoop.Run(2.2f);
		Player.Touch(Vector2.zero, TouchPhase.Ended);
		EngineLoop.Run(2.5f);
		Assert.Equal(new[] { "World1_Level_01", "World_01_SD", "Gameplay" }, EngineLoop.LoadedScenes.Skip(4));
		Assert.True(Shown("Ingame_Pause"));
		NoErrors();
	}

	[Fact]
	public void IntroPlayedToTheEndLoadsTheLevel()
	{
		StartGame();
		Scenes.OpenLevel("World1_Level_01");
		// With no input at all, waiting the intro's whole length plus 4 seconds also reaches the
		// level. The intro stays in the loaded list right after the three start-up scenes.
		EngineLoop.Run(Scenes.IntroLength + 4f);
		Assert.Equal(new[] { "Intro_SD", "World1_Level_01", "World_01_SD", "Gameplay" }, EngineLoop.LoadedScenes.Skip(3));
		Assert.True(Shown("Ingame_Pause"));
	}

	[Fact]
	public void DraggingTheTongueToThePopcornEndsTheLevelWithStarsAndScore()
	{
		StartGame();
		Open("World1_Level_02");
		// a drag that starts away from the handle leaves the tongue alone
		Player.Drag(new Vector2(0, 3), Scenes.StandardPopcorn, 60);
		Assert.Equal(CordManager.CordState.waiting, Tongue().cordState);
		Assert.False(GameManager.Instance.gameplayManager.startedPlaying);

		// Ten seconds pass before the drag, and DragTongue checks that the handle sits at Rest
		// before it touches.
		EngineLoop.Run(10f);
		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(1f);
		GameplayManager gameplay = GameManager.Instance.gameplayManager;
		Assert.Equal(GameplayState.gameOver, gameplay.GetState());
		// The straight path from Rest to the popcorn collects two stars, so the end screen shows
		// the first two star icons and not the third.
		Assert.Equal(2, gameplay.starsCollected);
		EngineLoop.Run(3f);
		Assert.True(Shown("EndScreen_Next"));
		Assert.Equal(new[] { true, true, false }, new[] { 1, 2, 3 }.Select(i => Shown("EndScreen_Star" + i)));
		int score = gameplay.ReturnScore().totalScore;
		// The score must lie above 5000 and at most 7500, and the score label must show that same
		// integer.
		Assert.InRange(score - 5000, 1, 2500);
		Assert.Equal(score.ToString(), GameObject.Find("EndScreen_Score").GetComponent<UILabel>().text);
		Assert.True(GameObject.Find("EndScreenCharacter").GetComponent<Animator>().GetBool("Active"));
		Assert.True(Shown("UI/EndScreen/SeasonSkin/easter_Endscreen(Clone)")); // the host's season (easter) skins it
		Assert.False(GameObject.Find("GameplayCamera").GetComponent<Camera>().enabled);
		NoErrors();

		// the next level loads in place, keeping the world's background
		Player.Click("EndScreen_Next");
		EngineLoop.Run(2f);
		// Skip(6) drops the three start-up scenes and the previous level's three. Only the new
		// level and Gameplay load here, and the world's background scene is not loaded again.
		Assert.Equal(new[] { "World1_Level_03", "Gameplay" }, EngineLoop.LoadedScenes.Skip(6));
		Assert.NotNull(GameObject.Find("LevelBackground"));
		Assert.True(Shown("Ingame_Pause"));
		Assert.Equal("1-3", GameObject.Find("LevelLabel").GetComponent<UILabel>().text);

		// A restart reads the saves back: two stars, the run's score as high score, and the next
		// level unlocked.
		Restart();
		StartGame();
		GameManager.Level level = GameManager.Instance.GetLevel("World1_Level_02");
		Assert.Equal(2, level.collectedStars);
		Assert.Equal(score, level.highScore);
		Assert.True(GameManager.Instance.IsLevelUnlocked("World1_Level_03"));
	}

	[Fact]
	public void HeldTailIsPulledOnceEachTimeItIsTaken()
	{
		StartGame();
		Open("World1_Level_02");
		Vector2 tail = Scenes.StandardMouth + new Vector2(-2f, -2.5f);
		// Watches the animator of the first character interaction that is activated by a pull.
		Animator body = Object.FindObjectsOfType<CharacterInteraction>().First(i => i.neededToActivate == CharacterInteraction.NeededToActivate.Pull).characterAnimator;
		// Two takes in a row: the pull-tail sound count must reach 1 and then 2, so each grab
		// plays it exactly once. The Pull Tail flag must clear after each release.
		for (int take = 1; take <= 2; take++)
		{
			Player.Touch(tail, TouchPhase.Began);
			EngineLoop.Step();
			Player.Touch(tail + new Vector2(0.5f, 0), TouchPhase.Moved);
			EngineLoop.Run(0.5f);
			Assert.True(body.GetBool("Pull Tail"));
			Assert.Equal(take, MasterAudio.playedSounds.Count(s => s == "sfx_character_pulltail"));
			Player.Touch(tail + new Vector2(0.5f, 0), TouchPhase.Ended);
			EngineLoop.Run(0.5f);
			Assert.False(body.GetBool("Pull Tail"));
		}
		NoErrors();
	}

	[Fact]
	public void PauseStopsTimeAndRestartsResetTheLevelOnce()
	{
		StartGame();
		Open("World1_Level_02");
		Player.Click("Ingame_Pause");
		EngineLoop.Run(1.5f);
		Assert.True(Shown("Pause_Play"));
		// Pausing sets Time.timeScale to 0, and Pause_Play sets it back to 1.
		Assert.Equal(0f, Time.timeScale);
		Player.Click("Pause_Play");
		EngineLoop.Run(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Shown("Ingame_Pause"));

		// Drags 60 frames toward (-1, -0.389) and keeps holding, and along this path exactly one
		// star gets activated.
		DragTongue(new Vector2(-1f, -0.389f), 60, false);
		Assert.Equal(1, GameManager.Instance.gameplayManager.starsActivated);
		// a second restart while the first is on its way starts the transition over: one restart
		Player.Click("Ingame_Restart");
		EngineLoop.Run(0.2f);
		// The second click comes 0.2 seconds into the first restart. The Ended touch then lifts
		// the finger still held from the drag.
		Player.Click("Ingame_Restart");
		Player.Touch(Vector2.zero, TouchPhase.Ended);
		EngineLoop.Run(2f);
		Assert.Equal(1, GameManager.Instance.currentLevelRestarts);
		// The restart puts the activated stars back to 0 and returns the tongue to waiting.
		Assert.Equal(0, GameManager.Instance.gameplayManager.starsActivated);
		Assert.Equal(CordManager.CordState.waiting, Tongue().cordState);
		Assert.True(Shown("Ingame_Pause"));

		// after a restart the tongue rests at the mouth again and works, and the pause menu's level select leaves the level
		EngineLoop.Run(10f);
		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(4f);
		Assert.Equal(GameplayState.gameOver, GameManager.Instance.gameplayManager.GetState());
		Assert.True(Player.Click("EndScreen_LevelSelect"));
		EngineLoop.Run(3f);
		Assert.Equal("Menu", EngineLoop.LoadedScenes.Last());
		Assert.Null(GameObject.Find("LevelBackground"));
		Assert.Equal("LevelSelect", GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>().activePositionName);
		NoErrors();
	}

	[Fact]
	public void TongueLongerThanItsCordLengthStaysAtItsEnd()
	{
		// Replaces the level's contents before it loads with just a character at the standard
		// mouth and the popcorn. The character's third argument, 4, matches the cordLength range
		// checked below, so the popcorn lies past the tongue's reach.
		Scenes.CustomLevels["World1_Level_02"] = level =>
		{
			Scenes.AddCharacter(level, Scenes.StandardMouth, 4f);
			Scenes.AddPopcorn(level, Scenes.StandardPopcorn);
		};
		StartGame();
		Open("World1_Level_02");
		DragTongue(Scenes.StandardPopcorn, 120, false);
		CordManager.Cords tongue = Tongue();
		Assert.Equal(CordManager.CordState.update, tongue.cordState);
		// Although the finger is at the popcorn, the handle stays 3.3 to 4.3 units from the mouth
		// and the character's Reached End flag is set.
		Assert.InRange(tongue.cordLength, 3.5f, 4.3f);
		Assert.InRange(Vector2.Distance(tongue.handleTransform.position, Scenes.StandardMouth), 3.3f, 4.3f);
		Assert.True(GameObject.Find("_Info/Character/Animator").GetComponent<Animator>().GetBool("Reached End"));
		Player.Touch(Scenes.StandardPopcorn, TouchPhase.Ended);
		EngineLoop.Run(2f);
		// Releasing short of the popcorn sends the tongue back to waiting, and the level keeps
		// playing.
		Assert.Equal(CordManager.CordState.waiting, tongue.cordState);
		Assert.Equal(GameplayState.play, GameManager.Instance.gameplayManager.GetState());
		NoErrors();
	}
}
