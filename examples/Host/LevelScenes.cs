// The host's own levels, one layout per level id of Scenes.Worlds(), built with the piece builders so that
// every piece stands in a level a player reaches by playing the ones before it. Each level has the standard
// character (with its interactions, blend and hat) at StandardMouth and the popcorn at StandardPopcorn, and
// each is won by one straight drag from the handle to the popcorn once its switch (if any) is set:
// - 1-1: the first tutorial, the popcorn's steam and tongue wrap.
// - 1-2: a tutorial panel, a fly on a tack on the tongue's way.
// - 1-3: a balloon under a saw blade (tapped twice it pops), the middle star counts down.
// - 1-4 (bonus): the boss on its spline, a curved slider.
// - 2-1: a button on the tongue's way switching a spike saw, a translator, a tween, an animated object and a
//   star; a spike saw and a zapper beside the way.
// - 2-2: a wheel whose rope hangs a star below the way (half a turn clockwise lifts it onto the way), a slider
//   that a button locks while the tongue presses it, a gum that can hold the tongue on the button.
// - 2-3: a zapper across the way that a spider switches off from the button under its web; a wheel whose rope
//   hangs a star below the way, as in 2-2; a spike. Three moves: the spider, the wheel, the tongue.
// Every level that offers a solution (and 1-1, whose tutorial draws it) has a recorded one, and every medal level
// a medal solution (see LevelSolutions).
using System;
using System.Collections.Generic;
using UnityEngine;
using Type = SolutionManager.SolutionStepType;

public static partial class Scenes
{
	/// <summary>The host's level layouts by level id (a test's CustomLevels entry takes the place of one).</summary>
	public static readonly Dictionary<string, Action<Level>> HostLevels = new Dictionary<string, Action<Level>>
	{
		["World1_Level_01"] = level =>
		{
			HostLevel(level, StandardStars);
			AddFirstTutorial(level, new Vector2(2.5f, 0.6f));
			AddSteamAndWrap(level.popcorns[0]);
		},
		["World1_Level_02"] = level =>
		{
			HostLevel(level, StandardStars);
			AddTutorial(level, new Vector2(-3f, -0.9f), level.root.Find("Character/Animator").GetComponent<Animator>(), "Holding Tongue").showSolution = false;
			AddTack(level.root, new Vector2(-2f, -0.67f));
			AddFly(level);
		},
		["World1_Level_03"] = level =>
		{
			HostLevel(level, StandardStars[0], new Vector2(0.25f, -0.04f), StandardStars[1]);
			Star counting = level.stars[1];
			counting.timer = 4f;
			Add<SpriteRenderer>("Counter", counting.transform).sharedMaterial = new Material(Shader.Find("Star"));
			counting.gameObject.AddComponent<AnimateUV>().target = counting.transform.Find("Counter").gameObject;
			AddBalloon(level, new Vector2(0, 0.5f));
			AddSawBlade(level, new Vector2(0.75f, 2.5f));
		},
		["World1_BonusLevel_01"] = level =>
		{
			HostLevel(level, StandardStars);
			AddBoss(level, new Vector2(-4, 3), new Vector2(4, 3));
			AddCurvedSlider(level, 0.25f, new Vector2(-2, -3), new Vector2(0, -2.5f), new Vector2(2, -3));
		},
		["World2_Level_01"] = level =>
		{
			HostLevel(level, StandardStars[0], StandardStars[1], new Vector2(2.8f, 0.67f));
			level.stars[2].startActive = false;
			SpikeSaw saw = AddSpikeSaw(level, new Vector2(3, 3));
			ActivatorObject button = AddButton(level, new Vector2(-3f, -0.94f), 7, false, Target(saw, cable: saw.transform),
				Target(AddTranslator(level, new Vector2(3, -3), new Vector3(1, 0, 0))), Target(AddTween(level, new Vector2(-3, 3), new Vector2(-3, 4), 0.5f), inverse: true),
				Target(AddAnimated(level, new Vector2(0, 3))), Target(level.stars[2], toggle: true));
			AddSpikeSaw(level, new Vector2(-1.5f, -1.9f));
			AddZapper(level, new Vector2(0.5f, -0.7f), new Vector2(0.5f, -2.7f));
		},
		["World2_Level_02"] = level =>
		{
			HostLevel(level, StandardStars[0], StandardStars[1]);
			AddWheelStar(level, WheelAt, WheelStarStart, 101);
			Transform handle = AddSlider(level, new Vector2(-7f, 3.5f), new Vector2(-3f, 3.5f), 0.5f, true).target;
			AddButton(level, new Vector2(-4.25f, 0f), 9, false, Target(handle, inverse: true, cable: handle));
			AddGum(level, new Vector2(-3.5f, 1.5f));
		},
		["World2_Level_03"] = level =>
		{
			HostLevel(level, StandardStars[0], StandardStars[1]);
			AddWheelStar(level, SecondWheelAt, SecondWheelAt - (WheelAt - WheelStarStart), 103);
			ZapperOverride zapper = AddZapper(level, new Vector2(1f, 1.2f), new Vector2(1f, -0.8f));
			Spider spider = AddSpiderWeb(level, new Vector2(2.5f, 3.2f), 1.2f, new Vector2(0, 0.6f));
			AddUniqueObject(level, spider.transform, 102);
			AddButton(level, SpiderButtonAt, 8, true, Target(zapper));
			AddSpike(level, new Vector2(-3f, 2.5f));
		},
	};

	static readonly Vector2 WheelAt = new Vector2(2.5f, 3.2f), WheelStarStart = new Vector2(2.5f, -0.5f), SpiderButtonAt = new Vector2(2.5f, 2.2f);
	static readonly Vector2 SecondWheelAt = new Vector2(-1.5f, 2.09f);
	/// <summary>The wheel's place (0 to 1) where its rope holds the star on the tongue's way, as the wheel reports it
	/// once it has snapped there (half a turn clockwise), so that the step's check finds it equal.</summary>
	public const float WheelStarAlpha = 0.375f;

	/// <summary>A wheel (a unique object by the id) whose rope hangs a star at the point.</summary>
	static void AddWheelStar(Level level, Vector2 wheelAt, Vector2 starAt, int id)
	{
		Rigidbody2D weight = AddStar(level, starAt).gameObject.AddComponent<Rigidbody2D>();
		weight.drag = 2f;
		AddUniqueObject(level, AddWheel(level, wheelAt, 4f, 0.9167f, weight).transform, id);
	}

	/// <summary>The standard character (with its interactions, blend and hat) and popcorn, and stars at the points.</summary>
	public static void HostLevel(Level level, params Vector2[] stars)
	{
		Handle handle = AddCharacter(level, StandardMouth, StandardCordLength);
		Transform character = level.root.Find("Character");
		Animator body = character.Find("Animator").GetComponent<Animator>();
		AddInteraction(character, body, StandardMouth + new Vector2(-1.5f, 0), CharacterInteraction.NeededToActivate.Tap, "Poke Right Eye", "Idle", handle.transform);
		AddInteraction(character, body, StandardMouth + new Vector2(-2f, -2.5f), CharacterInteraction.NeededToActivate.Pull, "Pull Tail", "Idle", handle.transform);
		AddCharacterExtras(level);
		AddPopcorn(level, StandardPopcorn);
		foreach (Vector2 at in stars) AddStar(level, at);
	}

	// the recorded solutions: a tongue to the popcorn after each level's moves; the medal solutions keep to the medal's goal
	static void LevelSolutions()
	{
		SolutionManager.SolutionStep Tongue(float time = 2f) => StandardTongueStep(0, time);
		RegisterSolution(0, 0, false, Tongue()); // drawn by the first tutorial; 1-2 and 1-3 offer none
		for (int level = 1; level < 4; level++) RegisterSolution(0, level, true, Tongue());
		RegisterSolution(0, 3, false, Tongue());
		SolutionManager.SolutionStep[] button = { Step(Type.ButtonPress, 7, new Vector3(-3f, -0.94f), 1f), Tongue() };
		RegisterSolution(1, 0, false, button);
		RegisterSolution(1, 0, true, button);
		SolutionManager.SolutionStep[] wheel = { Step(Type.Wheel, 101, WheelAt, 1f, WheelStarAlpha), Tongue(3f) };
		RegisterSolution(1, 1, false, wheel);
		RegisterSolution(1, 1, true, wheel);
		// the spider rests on its button a little above the button's centre, where the web holds it
		SolutionManager.SolutionStep spider = Step(Type.Spider, 102, SpiderButtonAt + new Vector2(0, 0.25f), 1f);
		RegisterSolution(1, 2, false, spider, Step(Type.Wheel, 103, SecondWheelAt, 2f, WheelStarAlpha), Tongue(4f));
		RegisterSolution(1, 2, true, spider, Tongue(3f));
	}
}
