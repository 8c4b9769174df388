// Solutions and medals: recorded solutions drawn step by step as the player follows them, buying steps with
// lightbulbs in the shop's solution tab, the free solution and the prompt after restarts, and medal goals.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Type = SolutionManager.SolutionStepType;

public class SolutionTests : GameTest
{
	const string Level = "World2_Level_02"; // world 1, level 1 (from 0): outside 1-1..1-3, so it offers solutions
	static decimal Bulbs => Unibiller.GetCurrencyBalance("solutions");
	static GameplayManager Gameplay => GameManager.Instance.gameplayManager;
	static CordManager.Cords Tongue(int i = 0) => GameObject.Find("_CordManager").GetComponent<CordManager>().GetTongues()[i];
	static bool Shown(string name) => GameObject.Find(name) != null;

	// the markers the pool has out, by name, and whether each is shown
	static Dictionary<string, bool> Markers() => PoolManager.Instance.GetComponentsInChildren<SolutionObject>()
		.ToDictionary(m => m.name.Replace("(Clone)", ""), m => m.GetComponent<Animator>().GetBool("Active"));

	static void Open(string levelId, Action<Scenes.Level> fill = null)
	{
		if (fill != null) Scenes.CustomLevels[levelId] = level => { Scenes.StandardLevel(level); fill(level); };
		Scenes.OpenLevel(levelId);
		EngineLoop.Run(3f);
		Assert.True(Shown("Ingame_Pause"));
	}

	static void DragTongue(Vector2 to, int cord = 0)
	{
		Vector2 from = Tongue(cord).handleTransform.position;
		Player.Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= 150; i++)
		{
			Player.Touch(Vector2.Lerp(from, to, i / 120f), TouchPhase.Moved);
			EngineLoop.Step();
		}
		Player.Touch(to, TouchPhase.Ended);
		EngineLoop.Step();
	}

	// a balloon above the tongue's way, the unique object 100
	static Balloon balloon;
	static void WithBalloon(Scenes.Level level)
	{
		balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f));
		Scenes.AddUniqueObject(level, balloon.scaleTransform, 100);
	}

	static Animator SolutionButton => GameObject.Find("Ingame_Solution").GetComponent<Animator>();

	[Fact]
	public void BuyingTheFullSolveDebitsBulbsAndDrawsTheStepsOneAtATimeAsThePlayerFollowsThem()
	{
		StartGame();
		Scenes.RegisterSolution(1, 1, false, Scenes.Step(Type.Balloon, 100, new Vector3(0, 2.5f), 0.5f, 1f), Scenes.StandardTongueStep(0, 2f));
		Unibiller.CreditBalance("solutions", 5);
		Open(Level, WithBalloon);
		Assert.True(SolutionButton.GetBool("Enabled"));
		Assert.Equal("5", GameObject.Find("SolutionAmount").GetComponent<UILabel>().text);

		Click("Ingame_Solution");
		Assert.Equal("Activated", GameObject.Find("UI/Shop/Solutions").GetComponent<Animator>().CurrentState());
		Assert.True(Shown("ThreeStepsLayout") == false && Shown("TwoStepsLayout"));
		Click("BuyFullSolve");
		Assert.Equal(2m, Bulbs);
		Assert.True(GameManager.Instance.IsCurrentSolutionPurchased(3));
		Assert.False(Shown("UI/Shop"));
		Assert.True(SolutionManager.Instance.showingSolution);
		Assert.False(SolutionButton.GetBool("Enabled"));
		// the first step: grow the balloon to its largest; its marker points up while it is smaller
		Assert.Equal(new Dictionary<string, bool> { { "BalloonLarge", true } }, Markers().Where(m => m.Value).ToDictionary(m => m.Key, m => m.Value));
		Assert.Equal(1f, PoolManager.Instance.GetComponentsInChildren<SolutionObject>().First(m => m.name.StartsWith("BalloonLarge")).GetComponent<Animator>().GetFloat("Arrows"));

		Player.Tap(balloon.moveRigidbody.position);
		EngineLoop.Run(0.5f);
		Assert.True(Markers()["BalloonLarge"]);
		Player.Tap(balloon.moveRigidbody.position);
		EngineLoop.Run(0.5f);
		// done: its marker goes, the tongue's line is drawn
		Assert.False(Markers()["BalloonLarge"]);
		Assert.True(Markers()["Tongue"]);

		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(1f);
		Assert.Equal(GameplayState.gameOver, Gameplay.GetState());
		Assert.False(SolutionManager.Instance.showingSolution);
		Assert.Empty(Markers());
		NoErrors();

		// bought once: the show button replaces the buy button, and the purchase is kept
		Restart();
		StartGame();
		GameManager.Instance.currentWorldID = "World_02";
		GameManager.Instance.currentLevelID = Level;
		Assert.True(GameManager.Instance.IsCurrentSolutionPurchased(3));
		Assert.False(GameManager.Instance.IsCurrentSolutionPurchased(1));
	}

	[Fact]
	public void OneStepStopsAtItsLimitAndTooFewBulbsForMoreSwitchToTheLightbulbsTab()
	{
		StartGame();
		Scenes.RegisterSolution(1, 1, false, Scenes.Step(Type.Balloon, 100, new Vector3(0, 2.5f), 0.5f, 0.8f), Scenes.StandardTongueStep(0, 2f));
		Unibiller.CreditBalance("solutions", 1);
		Open(Level, WithBalloon);
		Click("Ingame_Solution");
		Click("BuyOneStep");
		Assert.Equal(0m, Bulbs);
		Assert.Equal("Buy a solution step", GameObject.Find("UI/AchievementBanner/Description").GetComponent<UILabel>().text);
		Assert.True(Markers()["BalloonMedium"]);
		Player.Tap(balloon.moveRigidbody.position);
		EngineLoop.Run(0.5f);
		// the one step is done: no more is drawn, and the solution button offers more, with a hint after a while
		Assert.False(Markers()["BalloonMedium"]);
		Assert.DoesNotContain("Tongue", Markers().Keys);
		Assert.True(SolutionManager.Instance.reachedSolutionLimit);
		Assert.False(SolutionManager.Instance.showingSolution);
		Assert.True(SolutionButton.GetBool("Enabled"));
		Assert.Equal("+", GameObject.Find("SolutionAmount").GetComponent<UILabel>().text);
		Assert.False(Shown("UI/Ingame/HintBubble/Bubble"));
		EngineLoop.Run(3.5f);
		Assert.True(Shown("UI/Ingame/HintBubble/Bubble"));

		// the full solve costs three bulbs: with none the shop moves to the lightbulbs and nothing is bought
		Click("Ingame_Solution");
		Assert.True(Shown("ShowOneStep") && !Shown("BuyOneStep"));
		Click("BuyFullSolve");
		Assert.Equal("Activated", GameObject.Find("UI/Shop/Lightbulbs").GetComponent<Animator>().CurrentState());
		Assert.Equal("Deactivated", GameObject.Find("UI/Shop/Solutions").GetComponent<Animator>().CurrentState());
		Assert.False(GameManager.Instance.IsCurrentSolutionPurchased(3));
		Assert.Equal(0m, Bulbs);
		NoErrors();
	}

	[Fact]
	public void HalfWayOnTheThreeMoveLevelDrawsTheSpiderAndTheWheelAndStops()
	{
		StartGame();
		Unibiller.CreditBalance("solutions", 2);
		Open("World2_Level_03");
		Click("Ingame_Solution");
		Assert.True(Shown("ThreeStepsLayout") && Shown("BuyHalfWay"));
		Click("BuyHalfWay");
		Assert.Equal(0m, Bulbs);
		Assert.True(Markers()["Spider"]);
		Player.Drag(GameObject.Find("Spider").transform.position, new Vector2(2.5f, 2.2f), 60);
		EngineLoop.Run(1f);
		Assert.Equal(new[] { "WheelRight" }, Markers().Where(m => m.Value).Select(m => m.Key));
		// half a turn clockwise, the wheel's first turn counted whole: the wheel snaps to the recorded place, and half way ends before the tongue
		Wheel wheel = GameObject.Find("Wheel").GetComponent<Wheel>();
		Vector2 c = wheel.transform.position;
		foreach (var (from, to) in new[] { (Vector2.right, Vector2.down), (Vector2.down, Vector2.left) })
			Player.Drag(c + from * 0.6f, c + to * 0.6f, 30);
		EngineLoop.Run(1f);
		Assert.Equal(Scenes.WheelStarAlpha, wheel.GetCurrentAlpha());
		Assert.True(SolutionManager.Instance.reachedSolutionLimit);
		Assert.DoesNotContain(Markers(), m => m.Value);
		Assert.DoesNotContain("Tongue", Markers().Keys);
		NoErrors();
	}

	[Fact]
	public void TheFirstThreeLevelsShowNoSolutionButtonAndALevelWithoutStepsHidesTheStepButtons()
	{
		StartGame();
		Open("World1_Level_02");
		Assert.False(Shown("Ingame_Solution"));
		Assert.False(SolutionManager.Instance.IsSolutionAvailable(false));
		Assert.Equal(0, SolutionManager.Instance.GetCurrentLevelsNumberOfSteps());
		Assert.True(Scenes.MarkerNames.Length > 0 && Markers().Count == 0);
		// the solutions tab, as the game opens it, hides every step layout and so every step button
		GameManager.Instance.shopState = Popup_Shop.ShopState.solutions;
		UIManager.Instance.PopIn("Shop");
		EngineLoop.Run(1f);
		Assert.Equal("Activated", GameObject.Find("UI/Shop/Solutions").GetComponent<Animator>().CurrentState());
		Assert.False(Shown("OneStepLayout") || Shown("TwoStepsLayout") || Shown("ThreeStepsLayout") || Shown("BuyMedal") || Shown("BuyFullSolve"));
		Click("UI/Shop/CloseShop");
		Click("Ingame_Pause");
		Click("Pause_LevelSelect", 3f);

		// 2-1's two recorded steps: the two-step layout's buttons
		Open("World2_Level_01");
		Assert.True(SolutionButton.GetBool("Enabled"));
		Click("Ingame_Solution");
		Assert.True(Shown("TwoStepsLayout") && Shown("BuyOneStep") && Shown("BuyMedal") && !Shown("BuyHalfWay"));
		NoErrors();
	}

	static void Restarts(int count)
	{
		for (int i = 0; i < count; i++) Click("Ingame_Restart", 2f);
	}

	[Fact]
	public void TheButtonPressedAgainAfterTheLastStepKeepsTheSolutionDone()
	{
		StartGame();
		Scenes.RegisterSolution(1, 1, false, Scenes.Step(Type.ButtonPress, 7, new Vector3(-2, -1.4f), 0.5f));
		Unibiller.CreditBalance("solutions", 3);
		Open(Level, level => Scenes.AddButton(level, new Vector2(-2, -1.4f), 7, false));
		Click("Ingame_Solution");
		Click("BuyFullSolve", 2f);
		Assert.True(Markers()["ButtonPress"]);
		// the tongue pressed over the button and let go, twice
		for (int press = 0; press < 2; press++)
		{
			DragTongue(new Vector2(1, -1.5f));
			EngineLoop.Run(2f);
			Assert.False(Markers()["ButtonPress"]);
		}
		Assert.True(SolutionManager.Instance.showingSolution);
		NoErrors();
	}

	[Fact]
	public void TheThirdRestartGivesAFreeSolutionOnceThenPromptsToTheShop()
	{
		StartGame();
		Scenes.RegisterSolution(1, 1, false, Scenes.StandardTongueStep());
		Open(Level);
		Restarts(2);
		Assert.False(Shown("FreeSolution_Close"));
		Restarts(1);
		Assert.True(Shown("FreeSolution_Close"));
		Assert.Equal("Free solution!", GameObject.Find("UI/FreeSolution/Title").GetComponent<UILabel>().text);
		Click("FreeSolution_Close");
		Assert.Equal(3m, Bulbs);
		Assert.Equal("3", GameObject.Find("SolutionAmount").GetComponent<UILabel>().text);
		// the eighth restart asks again while no prompt was answered; the shop opens on the solutions
		Restarts(4);
		Assert.False(Shown("BuySolutionsPrompt_Shop"));
		Restarts(1);
		Click("BuySolutionsPrompt_Shop");
		Assert.Equal("Activated", GameObject.Find("UI/Shop/Solutions").GetComponent<Animator>().CurrentState());
		Assert.Equal(1, GameManager.Instance.hasShownHintPrompt);
		NoErrors();

		// next time the free solution is spent: the third restart prompts; on 1-1..1-3 nothing pops
		Restart();
		StartGame();
		Assert.Equal(3, GameManager.Instance.freeSolutionsAccuired);
		Open("World2_Level_03");
		Restarts(3);
		Assert.True(Shown("BuySolutionsPrompt_Close"));
		Click("BuySolutionsPrompt_Close");
		Assert.False(Shown("BuySolutionsPrompt_Close"));
		Assert.Equal(2, GameManager.Instance.hasShownHintPrompt);
		Click("Ingame_Pause");
		Click("Pause_LevelSelect", 3f);
		Open("World1_Level_03");
		Restarts(3);
		Assert.False(Shown("BuySolutionsPrompt_Close") || Shown("FreeSolution_Close"));
		NoErrors();
	}

	[Fact]
	public void HintMarkersStartAtTheirStepsCordAndTurnTheWheelTheRecordedWay()
	{
		Vector2 mouth2 = new Vector2(-5f, 3f);
		Wheel wheel = null;
		StartGame();
		Scenes.RegisterSolution(1, 1, false, Scenes.Step(Type.Wheel, 101, new Vector3(2f, 3f), 0.5f, 0.8f),
			Scenes.Step(Type.Tongue, 1, mouth2, 2f, 0f, Scenes.StandardPopcorn, Vector3.zero, Scenes.StandardPopcorn - mouth2));
		Unibiller.CreditBalance("solutions", 3);
		Open(Level, level =>
		{
			Scenes.AddCharacter(level, mouth2, Scenes.StandardCordLength).transform.parent.parent.Find("TongueStart").localPosition = new Vector3(0.4f, 0.2f);
			wheel = Scenes.AddWheel(level, new Vector2(2f, 3f), 3f, 0.5f, Scenes.AddWeight(level, "Weight", new Vector2(2f, 1.3f)));
			Scenes.AddUniqueObject(level, wheel.transform, 101);
		});
		Click("Ingame_Solution");
		Click("BuyFullSolve");
		// the recorded turn is past the wheel's place: the marker turns it the way that gets there
		Assert.Equal(0.5f, wheel.GetCurrentAlpha(), 3);
		Assert.True(Markers()["WheelRight"]);
		Assert.DoesNotContain("WheelLeft", Markers().Keys);

		// turned near the recorded place, the wheel snaps there and the next step, the second tongue's line, is drawn
		Vector2 At(float degrees) => (Vector2)wheel.transform.position + new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * 0.6f;
		Player.Touch(At(90f), TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= 60; i++)
		{
			Player.Touch(At(90f - 200f * i / 60f), TouchPhase.Moved);
			EngineLoop.Step();
		}
		Player.Touch(At(-110f), TouchPhase.Ended);
		EngineLoop.Run(1.5f);
		Assert.Equal(0.8f, wheel.GetCurrentAlpha(), 3);
		Assert.False(Markers()["WheelRight"]);
		SolutionObject line = PoolManager.Instance.GetComponentsInChildren<SolutionObject>().Single(m => m.name.StartsWith("Tongue"));
		Assert.True(line.GetComponent<Animator>().GetBool("Active"));
		Assert.Equal((Vector3)(Scenes.StandardPopcorn - mouth2), line.line.GetVerticies().Last());
		Assert.True(Vector3.Distance(new Vector3(0.4f, 0.2f), line.line.GetVerticies()[0]) < 1e-4f, "line starts at " + line.line.GetVerticies()[0]);
		NoErrors();
	}

	[Fact]
	public void MedalSolutionRestartsTheLevelThenSlowsTimeToItsLastStepAndCapsTheScoreAtTheGoal()
	{
		StartGame();
		GameManager.Instance.worlds[1].levels[1].medal = new GameManager.Medal { hasMedal = true, scoreAsGoal = true, scoreGoal = 6000 };
		Scenes.RegisterSolution(1, 1, true, Scenes.StandardTongueStep(0, 2f));
		Unibiller.CreditBalance("solutions", 3);
		Open(Level);
		Click("Ingame_Solution");
		Click("BuyMedal", 0.1f);
		Assert.Equal(0m, Bulbs);
		Assert.True(GameManager.Instance.IsCurrentSolutionPurchased(0));
		// a score goal needs a clean start: the level restarts, then the line is drawn
		Assert.False(SolutionManager.Instance.showingSolution);
		EngineLoop.Run(2f);
		Assert.Equal(1, GameManager.Instance.currentLevelRestarts);
		Assert.True(SolutionManager.Instance.showingSolution);
		Assert.True(Markers()["Tongue"]);
		// time runs slower toward the step's time and stops there, with the slow motion overlay on
		EngineLoop.Run(3f);
		float stopped = Gameplay.GetTimeSinceStart();
		Assert.InRange(stopped, 1.7f, 2f);
		EngineLoop.Run(1f);
		Assert.InRange(Gameplay.GetTimeSinceStart() - stopped, 0f, 0.001f);
		Assert.True(SolutionManager.Instance.slowMotionAnimator.GetBool("active"));

		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(4f);
		Assert.Equal(6000, Gameplay.ReturnScore().totalScore);
		Assert.False(SolutionManager.Instance.slowMotionAnimator.GetBool("active"));
		Assert.True(Shown("CharacterMedal"));
		Assert.True(GameManager.Instance.GetLevel(Level).medalCollected);
		NoErrors();
	}

	[Fact]
	public void WithoutAMedalItsSolutionStillDrawsAndAPausingOneScoresTheStarsOnly()
	{
		StartGame();
		GameManager.Instance.GetLevel(Level).medal = null;
		Scenes.RegisterSolution(1, 1, true, Scenes.StandardTongueStep(0, 2f));
		Unibiller.CreditBalance("solutions", 3);
		Open(Level);
		Click("Ingame_Solution");
		Click("BuyMedal", 2f);
		Assert.True(Markers()["Tongue"]);
		NoErrors();

		// a level that pauses its timed stars for a solution restarts, stops at the step and keeps the stars' score only
		Restart();
		StartGame();
		GameManager.Instance.GetLevel(Level).medal = null;
		Scenes.RegisterSolution(1, 1, true, Scenes.StandardTongueStep(0, 2f));
		Open(Level, level => level.info.solutionInfo.pauseOnlyTimedStars = true);
		Click("Ingame_Solution");
		Click("ShowMedal", 5f);
		Assert.True(SolutionManager.Instance.limitScore);
		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(4f);
		Assert.Equal(5000, Gameplay.ReturnScore().totalScore);
		Assert.True(Shown("EndScreen_Next"));
		NoErrors();
	}

	[Fact]
	public void MedalGoalPopupListsTheGoalsAndTheMedalIsWonOnlyWhenAllAreMet()
	{
		StartGame();
		GameManager.Instance.worlds[1].levels[1].medal = new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 2, useBalloons = true, balloons = 0 };
		Open(Level, WithBalloon);
		Assert.Equal("x 0", GameObject.Find("UI/Ingame/MedalBar/MedalRoot/BalloonGoal/Label").GetComponent<UILabel>().text);
		Assert.False(Shown("UI/Ingame/MedalBar/MedalRoot/WheelGoal/Label"));
		Click("Ingame_Pause");
		Click("Pause_MedalGoal");
		Assert.Equal("Medal goal", GameObject.Find("UI/MedalGoal/Title").GetComponent<UILabel>().text);
		Assert.Equal(new[] { false, true, false }, new[] { 1, 2, 3 }.Select(n => Shown("UI/MedalGoal/Goals" + n)));
		Assert.Equal(new[] { false, false, true, false }, Enumerable.Range(0, 4).Select(i => Shown("UI/MedalGoal/StarGoal" + i)));
		Assert.Equal("Use no balloons", GameObject.Find("UI/MedalGoal/BalloonGoal/Label").GetComponent<UILabel>().text);
		Assert.False(Shown("UI/MedalGoal/TimeGoal") || Shown("UI/MedalGoal/WheelGoal") || Shown("UI/MedalGoal/MedalCollectedFrame"));
		Assert.NotEqual(GameObject.Find("UI/MedalGoal/StarGoal2").transform.localPosition, GameObject.Find("UI/MedalGoal/BalloonGoal").transform.localPosition);
		Click("MedalGoal_Close");
		Click("Pause_Play");

		// two stars, but a balloon used: no medal
		Player.Tap(balloon.moveRigidbody.position);
		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(4f);
		Assert.Equal(2, Gameplay.starsCollected);
		Assert.False(Shown("CharacterMedal"));
		Click("EndScreen_LevelSelect", 3f);
		// two stars and no balloon: the medal, shown (the bar's medal grows in) and kept
		Open(Level, WithBalloon);
		DragTongue(Scenes.StandardPopcorn);
		EngineLoop.Run(4f);
		Assert.True(Shown("CharacterMedal"));
		Assert.Equal(Vector3.one, GameObject.Find("UI/EndScreen/MedalBar/MedalRoot/Medal").transform.localScale);
		Click("EndScreen_MedalGoal");
		Assert.Equal("Medal collected!", GameObject.Find("UI/MedalGoal/Title").GetComponent<UILabel>().text);
		Assert.True(Shown("UI/MedalGoal/MedalCollectedFrame"));
		NoErrors();
		Restart();
		StartGame();
		Assert.True(GameManager.Instance.GetLevel(Level).medalCollected);
	}
}
