// Level pieces I in play: balloons, spiders and webs, gums, wheels, straight and curved sliders, each placed in a
// small level built in code and used as the player uses it (tap, hold, drag, the tongue's contact).
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class PiecesTests1 : GameTest
{
	// starts the game and plays the third level of the first world, with the medal goal given and the pieces the fill adds
	static GameplayManager Play(Action<Scenes.Level> fill, GameManager.Medal medal = null)
	{
		StartGame();
		if (medal != null) GameManager.Instance.worlds[0].levels[2].medal = medal;
		Scenes.CustomLevels["World1_Level_03"] = level => { Scenes.StandardLevel(level); fill(level); };
		Scenes.OpenLevel("World1_Level_03");
		GameplayManager gameplay = null;
		for (int i = 0; i < 600 && (gameplay == null || gameplay.GetState() != GameplayState.play || !gameplay.levelStarted); i++)
		{
			EngineLoop.Step();
			GameObject found = GameObject.Find("_GameplayManager");
			gameplay = found ? found.GetComponent<GameplayManager>() : null;
		}
		EngineLoop.Run(1f);
		Assert.Equal(GameplayState.play, gameplay.GetState());
		return gameplay;
	}

	// the finger goes down at from and moves to to over the frames, and stays down
	static void Hold(Vector2 from, Vector2 to, int frames = 30)
	{
		Player.Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= frames; i++)
		{
			Player.Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			EngineLoop.Step();
		}
	}

	static void Release(Vector2 at)
	{
		Player.Touch(at, TouchPhase.Ended);
		EngineLoop.Step();
	}

	// the finger turns around the centre at the radius from one angle to another (degrees, clockwise when to < from)
	static void Turn(Vector2 center, float radius, float from, float to, int frames = 40)
	{
		Vector2 At(float degrees) => center + new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * radius;
		Player.Touch(At(from), TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= frames; i++)
		{
			Player.Touch(At(Mathf.Lerp(from, to, i / (float)frames)), TouchPhase.Moved);
			EngineLoop.Step();
		}
		Release(At(to));
	}

	static void QuickRestart()
	{
		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(2f);
	}

	static CordManager.Cords Tongue() => GameObject.Find("_CordManager").GetComponent<CordManager>().GetTongues()[0];

	[Fact]
	public void BalloonGrowsByTapsShrinksWhileHeldWithinItsLimitsAndIsRestoredOnRestart()
	{
		Balloon balloon = null;
		GameplayManager gameplay = Play(level => balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f)),
			new GameManager.Medal { hasMedal = true, useBalloons = true, balloons = 1 });
		Vector2 at = balloon.moveRigidbody.position;
		Assert.Equal(0.6f, balloon.scaleTransform.localScale.x, 3);

		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(0.8f, balloon.scaleTransform.localScale.x, 3);
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(1f, balloon.scaleTransform.localScale.x, 3);
		Assert.False(balloon.balloonAnimator.GetBool("Limit Reached"));
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(1f, balloon.scaleTransform.localScale.x, 3);
		Assert.True(balloon.balloonAnimator.GetBool("Limit Reached"));
		Assert.Equal(2, MasterAudio.playedSounds.Count(s => s == "sfx_balloon_grow"));

		// a short hold still grows nothing more; a long one lets the air out step after step down to the smallest size
		Player.Tap(at, 2f);
		EngineLoop.Run(0.5f);
		Assert.Equal(0.4f, balloon.scaleTransform.localScale.x, 3);
		Assert.True(balloon.balloonAnimator.GetBool("Limit Reached"));
		Assert.Contains("sfx_balloon_shrink", MasterAudio.playedSounds);
		// used many times, the balloon counts once against the medal's goal of one balloon
		Assert.True(gameplay.MedalCollectionCheck());

		QuickRestart();
		Assert.Equal(0.6f, balloon.scaleTransform.localScale.x, 3);
		Assert.False(balloon.balloonAnimator.GetBool("Limit Reached"));
		NoErrors();
	}

	[Fact]
	public void SpikeSawPopsAGrowingBalloonAndRestartBringsItBack()
	{
		Balloon balloon = null;
		Play(level =>
		{
			balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f));
			Scenes.AddSawBlade(level, new Vector2(0.75f, 2.5f));
		});
		Vector2 at = balloon.moveRigidbody.position;
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.False(balloon.balloonAnimator.GetBool("Popped"));
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.True(balloon.balloonAnimator.GetBool("Popped"));
		Assert.False(balloon.balloonRenderer.enabled);
		Assert.False(balloon.inputCollider.GetComponent<CircleCollider2D>().enabled);
		Assert.True(MasterAudio.playedSounds.Contains("sfx_balloon_pop") || MasterAudio.playedSounds.Contains("sfx_balloon_pop_instant"));
		// popped, it no longer takes taps
		Player.Tap(at);
		Assert.False(balloon.balloonAnimator.GetBool("Holding"));

		QuickRestart();
		Assert.False(balloon.balloonAnimator.GetBool("Popped"));
		Assert.True(balloon.balloonRenderer.enabled);
		Assert.True(balloon.inputCollider.GetComponent<CircleCollider2D>().enabled);
		Assert.Equal(at, balloon.moveRigidbody.position);
		NoErrors();
	}

	[Fact]
	public void PoppedBalloonReleasesTheTongueWrappedAroundIt()
	{
		Balloon balloon = null;
		Transform saw = null;
		Play(level =>
		{
			balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f));
			saw = Scenes.AddSawBlade(level, new Vector2(0, 5f));
		});
		Vector2 handle = Tongue().handleTransform.position;
		Hold(handle, new Vector2(2f, 4f), 40);
		EngineLoop.Run(1.5f);
		CordManager.Cords tongue = Tongue();
		Assert.Equal(CordManager.CordState.update, tongue.cordState);
		Assert.Contains(tongue.hits, h => h.movingCollider != null);

		saw.position = balloon.moveRigidbody.position;
		EngineLoop.Run(0.2f);
		Assert.True(balloon.balloonAnimator.GetBool("Popped"));
		Assert.Equal(CordManager.CordState.pullBack, tongue.cordState);
		Assert.Equal(CordManager.DeathType.spiked, tongue.deathType);
		NoErrors();
	}

	[Fact]
	public void TurningTheWheelWindsItsRopeCountsAsAWheelAndStopsAtTheRopesEnd()
	{
		Wheel wheel = null;
		Rigidbody2D weight = null;
		GameplayManager gameplay = Play(level =>
		{
			weight = Scenes.AddWeight(level, "Weight", new Vector2(2f, 1.3f));
			wheel = Scenes.AddWheel(level, new Vector2(2f, 3f), 3f, 0.5f, weight);
		}, new GameManager.Medal { hasMedal = true, useWheels = true, wheels = 0 });
		SpringJoint2D rope = wheel.GetComponentsInChildren<SpringJoint2D>().Last();
		Assert.Equal(1.7f, rope.distance, 2);
		Assert.True(gameplay.MedalCollectionCheck());

		// half a turn clockwise winds the rope and lifts the weight
		Turn(wheel.transform.position, 0.6f, 90f, -90f);
		EngineLoop.Run(2f);
		Assert.Equal(1.05f, rope.distance, 2);
		Assert.True(weight.position.y > 1.8f, "weight at " + weight.position);
		// it counts against the medal goal of no wheel
		Assert.False(gameplay.MedalCollectionCheck());

		// turning on past the rope's full length stops there
		Turn(wheel.transform.position, 0.6f, -90f, 600f, 80);
		EngineLoop.Run(2f);
		Assert.Equal(3f, rope.distance, 2);
		Assert.True(weight.position.y < 0.5f, "weight at " + weight.position);

		QuickRestart();
		Assert.Equal(1.7f, rope.distance, 2);
		Assert.True(gameplay.MedalCollectionCheck());
		NoErrors();
	}

	[Fact]
	public void SliderHandleFollowsTheDragAlongItsTrackLocksAndUnlocksAndResets()
	{
		Slider slider = null;
		GameplayManager gameplay = Play(level => slider = Scenes.AddSlider(level, new Vector2(-1f, 3f), new Vector2(3f, 3f), 0.5f, true),
			new GameManager.Medal { hasMedal = true, useSliders = true, sliders = 0 });
		SliderLocked locked = slider.GetComponentInChildren<SliderLocked>();
		// the lock overlay is fitted to the track's ends
		Assert.Equal((Vector2)slider.sliderRight.position, (Vector2)locked.rightEnd.position);
		Assert.Equal((Vector2)slider.sliderLeft.position, (Vector2)locked.leftEnd.position);
		Assert.Contains(locked.middles, m => m.root.gameObject.activeSelf);

		Transform handle = slider.target;
		Assert.Equal(new Vector2(1f, 3f), (Vector2)handle.position);
		Hold(handle.position, new Vector2(2.5f, 3.6f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(2.5f, 3.6f));
		Assert.Equal(new Vector2(2.5f, 3f), (Vector2)handle.position);
		Assert.False(gameplay.MedalCollectionCheck());
		// dragged past its end, the handle stops at the end
		Hold(handle.position, new Vector2(6f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(6f, 3f));
		Assert.Equal(new Vector2(3f, 3f), (Vector2)handle.position);

		// a clip of the handle locks it (Deactivate) and unlocks it (Activate)
		handle.Find("Events").SendMessage("Deactivate");
		Assert.True(locked.locked);
		Hold(handle.position, new Vector2(0f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(0f, 3f));
		Assert.Equal(new Vector2(3f, 3f), (Vector2)handle.position);
		handle.Find("Events").SendMessage("Activate");
		Assert.False(locked.locked);
		Hold(handle.position, new Vector2(0f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(0f, 3f));
		Assert.Equal(new Vector2(0f, 3f), (Vector2)handle.position);

		QuickRestart();
		Assert.Equal(new Vector2(1f, 3f), (Vector2)handle.position);
		NoErrors();
	}
}
