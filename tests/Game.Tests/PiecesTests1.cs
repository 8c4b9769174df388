// Level pieces I in play: balloons, spiders and webs, gums, wheels, straight and curved sliders, each placed in a
// small level built in code and used as the player uses it (tap, hold, drag, the tongue's contact).
using System;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds its level through Play, acts on it only through touches and engine steps from
/// the helpers below, and ends by calling NoErrors.
/// </summary>
public class PiecesTests1 : GameTest
{
	// starts the game and plays the third level of the first world, with the medal goal given and the pieces the fill adds
	static GameplayManager Play(Action<Scenes.Level> fill, GameManager.Medal medal = null)
	{
		// StartGame runs before the medal is written into GameManager.Instance, and the builder is
		// registered before OpenLevel, so both are in place when the level opens.
		StartGame();
		// worlds[0].levels[2] is the third level of the first world, the same one opened by name
		// below; a null medal leaves its stored goal as it is.
		if (medal != null) GameManager.Instance.worlds[0].levels[2].medal = medal;
		// The indexer replaces any builder an earlier test left under this name; the standard
		// pieces go in first and the test's own pieces after them.
		Scenes.CustomLevels["World1_Level_03"] = level => { Scenes.StandardLevel(level); fill(level); };
		Scenes.OpenLevel("World1_Level_03");
		GameplayManager gameplay = null;
		// Steps one frame at a time, at most 600, until a manager exists, is in the play state and
		// reports its level started; once all three hold the loop stops early, otherwise the test
		// fails below.
		for (int i = 0; i < 600 && (gameplay == null || gameplay.GetState() != GameplayState.play || !gameplay.levelStarted); i++)
		{
			EngineLoop.Step();
			// Looked up again on every step, so a manager that shows up while the level loads is
			// picked up on the next frame.
			GameObject found = GameObject.Find("_GameplayManager");
			// Unity's bool conversion of a GameObject is false for a missing object, so gameplay
			// stays null until one is found.
			gameplay = found ? found.GetComponent<GameplayManager>() : null;
		}
		// One more second of play passes after the start before the manager is handed to the test.
		EngineLoop.Run(1f);
		Assert.Equal(GameplayState.play, gameplay.GetState());
		return gameplay;
	}

	// the finger goes down at from and moves to to over the frames, and stays down
	static void Hold(Vector2 from, Vector2 to, int frames = 30)
	{
		Player.Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		// The count starts at 1 so the last Moved lands exactly on to (i / frames == 1); with 30
		// frames the fifteenth touch sits halfway. No Ended is sent, so the finger stays down
		// until Release.
		for (int i = 1; i <= frames; i++)
		{
			Player.Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			EngineLoop.Step();
		}
	}

	static void Release(Vector2 at)
	{
		// One step follows the lift so the game has read it before the caller asserts anything.
		Player.Touch(at, TouchPhase.Ended);
		EngineLoop.Step();
	}

	// the finger turns around the centre at the radius from one angle to another (degrees, clockwise when to < from)
	static void Turn(Vector2 center, float radius, float from, float to, int frames = 40)
	{
		// Maps an angle in degrees to a point on the circle: 90 gives center + (0, radius) and -90
		// gives center - (0, radius).
		Vector2 At(float degrees) => center + new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad)) * radius;
		Player.Touch(At(from), TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= frames; i++)
		{
			// The angle is interpolated rather than the point, so the finger follows the arc; from
			// 90 to -90 over 40 frames it moves 4.5 degrees per frame clockwise.
			Player.Touch(At(Mathf.Lerp(from, to, i / (float)frames)), TouchPhase.Moved);
			EngineLoop.Step();
		}
		// Unlike Hold, a turn always ends with the finger lifted at its last angle.
		Release(At(to));
	}

	static void QuickRestart()
	{
		// Click's result is asserted so a restart button that could not be clicked fails the test;
		// two seconds then pass for the level to come back.
		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(2f);
	}

	/// <summary>
	/// Fetches the CordManager again on each call and returns the tongue at index i, the first one
	/// by default.
	/// </summary>
	static CordManager.Cords Tongue(int i = 0) => GameObject.Find("_CordManager").GetComponent<CordManager>().GetTongues()[i];

	[Fact]
	public void BalloonGrowsByTapsShrinksWhileHeldWithinItsLimitsAndIsRestoredOnRestart()
	{
		Balloon balloon = null;
		// Play runs the builder while opening the level, so the lambda has set balloon by the time
		// Play returns; the medal goal here is one balloon.
		GameplayManager gameplay = Play(level => balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f)),
			new GameManager.Medal { hasMedal = true, useBalloons = true, balloons = 1 });
		// Read before any tap, this point is the tap target for the whole test.
		Vector2 at = balloon.moveRigidbody.position;
		// A fresh balloon starts at scale 0.6; each tap adds 0.2, so two taps bring it to its top
		// of 1.
		Assert.Equal(0.6f, balloon.scaleTransform.localScale.x, 3);

		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(0.8f, balloon.scaleTransform.localScale.x, 3);
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(1f, balloon.scaleTransform.localScale.x, 3);
		Assert.False(balloon.balloonAnimator.GetBool("Limit Reached"));
		// At the top, a third tap grows nothing and sets Limit Reached; the count of two grow
		// sounds shows it plays no grow sound either.
		Player.Tap(at);
		EngineLoop.Run(0.5f);
		Assert.Equal(1f, balloon.scaleTransform.localScale.x, 3);
		Assert.True(balloon.balloonAnimator.GetBool("Limit Reached"));
		Assert.Equal(2, MasterAudio.playedSounds.Count(s => s == "sfx_balloon_grow"));

		// a short hold still grows nothing more; a long one lets the air out step after step down to the smallest size
		Player.Tap(at, 2f);
		EngineLoop.Run(0.5f);
		// From 1 down to 0.4 is three steps of 0.2; Limit Reached stays set at this small end as
		// well.
		Assert.Equal(0.4f, balloon.scaleTransform.localScale.x, 3);
		Assert.True(balloon.balloonAnimator.GetBool("Limit Reached"));
		Assert.Contains("sfx_balloon_shrink", MasterAudio.playedSounds);
		// used many times, the balloon counts once against the medal's goal of one balloon
		Assert.True(gameplay.MedalCollectionCheck());

		// The restart puts back the starting scale of 0.6 and clears Limit Reached.
		QuickRestart();
		Assert.Equal(0.6f, balloon.scaleTransform.localScale.x, 3);
		Assert.False(balloon.balloonAnimator.GetBool("Limit Reached"));
		NoErrors();
	}

	[Fact]
	public void SpikeSawPopsAGrowingBalloonAndRestartBringsItBack()
	{
		Balloon balloon = null;
		// The saw at (0.75, 2.5) is out of reach of the balloon at its starting size and after one
		// tap, but the second tap grows it into the saw.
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
		// A popped balloon hides its renderer and disables the circle collider that takes its
		// input.
		Assert.False(balloon.balloonRenderer.enabled);
		Assert.False(balloon.inputCollider.GetComponent<CircleCollider2D>().enabled);
		// Either of the two pop sounds is accepted.
		Assert.True(MasterAudio.playedSounds.Contains("sfx_balloon_pop") || MasterAudio.playedSounds.Contains("sfx_balloon_pop_instant"));
		// popped, it no longer takes taps
		Player.Tap(at);
		// Checked right after the tap, with no frames run in between.
		Assert.False(balloon.balloonAnimator.GetBool("Holding"));

		QuickRestart();
		Assert.False(balloon.balloonAnimator.GetBool("Popped"));
		Assert.True(balloon.balloonRenderer.enabled);
		Assert.True(balloon.inputCollider.GetComponent<CircleCollider2D>().enabled);
		// Restart also returns the body to where it started.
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
			// The saw at (0, 5) starts out of reach so the tongue can wrap the balloon first.
			saw = Scenes.AddSawBlade(level, new Vector2(0, 5f));
		});
		Vector2 handle = Tongue().handleTransform.position;
		// The finger drags the handle across the balloon to (2, 4) and stays down, so the tongue
		// wraps around it.
		Hold(handle, new Vector2(2f, 4f), 40);
		EngineLoop.Run(1.5f);
		CordManager.Cords tongue = Tongue();
		Assert.Equal(CordManager.CordState.update, tongue.cordState);
		// At least one contact point rests on a moving collider, the wrapped balloon.
		Assert.Contains(tongue.hits, h => h.movingCollider != null);

		// Moving the saw onto the balloon pops it, which sends the tongue back marked as spiked.
		saw.position = balloon.moveRigidbody.position;
		EngineLoop.Run(0.2f);
		Assert.True(balloon.balloonAnimator.GetBool("Popped"));
		Assert.Equal(CordManager.CordState.pullBack, tongue.cordState);
		Assert.Equal(CordManager.DeathType.spiked, tongue.deathType);
		// the one point it wrapped slides off the popped balloon and the tongue comes home whole
		EngineLoop.Run(2f);
		Assert.Equal(CordManager.CordState.waiting, tongue.cordState);
		Assert.Empty(tongue.hits);
		// The handle comes back within 0.2 of its start even though the finger was never lifted.
		Near(handle, tongue.handleTransform.position, 0.2f);
		NoErrors();
	}

	[Fact]
	public void NeighbourPoppedAndBackAfterARestartHoldsTheSqueezeAgain()
	{
		Balloon balloon = null, neighbour = null;
		Transform saw = null;
		Play(level =>
		{
			balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f));
			neighbour = Scenes.AddBalloon(level, new Vector2(0.75f, 0.5f));
			saw = Scenes.AddSawBlade(level, new Vector2(0, 5f));
		});
		// Index 1 is taken as the side facing the neighbour at (0.75, 0.5); it starts out holding
		// while the neighbour is there.
		Balloon.SqueezeObject right = balloon.squeezeObjects[1];
		Assert.True(right.hold);
		// The saw sits 0.3 right of the neighbour's centre and 1.05 from the balloon's, so only
		// the neighbour pops and the hold on that side lets go.
		saw.position = neighbour.moveRigidbody.position + new Vector2(0.3f, 0);
		EngineLoop.Run(0.5f);
		Assert.True(neighbour.balloonAnimator.GetBool("Popped"));
		Assert.False(right.hold);

		// The saw goes back out of reach before the restart, so the restored neighbour is not
		// popped again.
		saw.position = new Vector2(0, 5f);
		QuickRestart();
		Assert.True(right.active && right.hold);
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
			// The medal goal is no wheel, so the untouched wheel still passes the check below.
			wheel = Scenes.AddWheel(level, new Vector2(2f, 3f), 3f, 0.5f, weight);
		}, new GameManager.Medal { hasMedal = true, useWheels = true, wheels = 0 });
		// The last SpringJoint2D under the wheel is the rope whose length is checked.
		SpringJoint2D rope = wheel.GetComponentsInChildren<SpringJoint2D>().Last();
		// 1.7 is the vertical gap between the wheel at y 3 and the weight at y 1.3.
		Assert.Equal(1.7f, rope.distance, 2);
		Assert.True(gameplay.MedalCollectionCheck());

		// half a turn clockwise winds the rope and lifts the weight
		Turn(wheel.transform.position, 0.6f, 90f, -90f);
		EngineLoop.Run(2f);
		// The grip turns at 0.6 from the centre; the half turn shortens the rope from 1.7 to 1.05,
		// taking up 0.65, and the weight rises above 1.8.
		Assert.Equal(1.05f, rope.distance, 2);
		Assert.True(weight.position.y > 1.8f, "weight at " + weight.position);
		// it counts against the medal goal of no wheel
		Assert.False(gameplay.MedalCollectionCheck());

		// turning on past the rope's full length stops there
		Turn(wheel.transform.position, 0.6f, -90f, 600f, 80);
		EngineLoop.Run(2f);
		// From -90 to 600 is 690 degrees anticlockwise over 80 frames, about 8.6 per frame; the
		// rope pays out only to 3, the length passed to AddWheel, and the weight drops below 0.5.
		Assert.Equal(3f, rope.distance, 2);
		Assert.True(weight.position.y < 0.5f, "weight at " + weight.position);

		QuickRestart();
		// Restart restores the first length and, with the wheel unused again, the medal check
		// passes.
		Assert.Equal(1.7f, rope.distance, 2);
		Assert.True(gameplay.MedalCollectionCheck());
		NoErrors();
	}

	[Fact]
	public void SliderHandleFollowsTheDragAlongItsTrackLocksAndUnlocksAndResets()
	{
		Slider slider = null;
		// The track runs from (-1, 3) to (3, 3); with a medal goal of no slider, any use of it
		// fails the check.
		GameplayManager gameplay = Play(level => slider = Scenes.AddSlider(level, new Vector2(-1f, 3f), new Vector2(3f, 3f), 0.5f, true),
			new GameManager.Medal { hasMedal = true, useSliders = true, sliders = 0 });
		SliderLocked locked = slider.GetComponentInChildren<SliderLocked>();
		// the lock overlay is fitted to the track's ends
		Assert.Equal((Vector2)slider.sliderRight.position, (Vector2)locked.rightEnd.position);
		Assert.Equal((Vector2)slider.sliderLeft.position, (Vector2)locked.leftEnd.position);
		Assert.Contains(locked.middles, m => m.root.gameObject.activeSelf);

		Transform handle = slider.target;
		// The handle starts at (1, 3), the midpoint of the track.
		Assert.Equal(new Vector2(1f, 3f), (Vector2)handle.position);
		// The drag ends off the track at (2.5, 3.6); the handle keeps only the part along the
		// track and ends at (2.5, 3).
		Hold(handle.position, new Vector2(2.5f, 3.6f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(2.5f, 3.6f));
		Assert.Equal(new Vector2(2.5f, 3f), (Vector2)handle.position);
		Assert.False(gameplay.MedalCollectionCheck());
		// dragged past its end, the handle stops at the end
		Hold(handle.position, new Vector2(6f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(6f, 3f));
		// Dragged to x 6, the handle stops at x 3, the right end of the track.
		Assert.Equal(new Vector2(3f, 3f), (Vector2)handle.position);

		// a clip of the handle locks it (Deactivate) and unlocks it (Activate)
		handle.Find("Events").SendMessage("Deactivate");
		// SendMessage on the handle's Events child calls Deactivate, which sets the overlay's
		// locked flag; a drag to x 0 then leaves the handle at x 3.
		Assert.True(locked.locked);
		Hold(handle.position, new Vector2(0f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(0f, 3f));
		Assert.Equal(new Vector2(3f, 3f), (Vector2)handle.position);
		// Activate clears the lock, and the same drag now moves the handle to (0, 3).
		handle.Find("Events").SendMessage("Activate");
		Assert.False(locked.locked);
		Hold(handle.position, new Vector2(0f, 3f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(0f, 3f));
		Assert.Equal(new Vector2(0f, 3f), (Vector2)handle.position);

		QuickRestart();
		// Restart puts the handle back at the midpoint.
		Assert.Equal(new Vector2(1f, 3f), (Vector2)handle.position);
		NoErrors();
	}

	/// <summary>
	/// The Vector3 converts to Vector2, so only x and y are compared; the default tolerance is 0.05
	/// and a failure message shows both points.
	/// </summary>
	static void Near(Vector2 expected, Vector3 actual, float within = 0.05f) =>
		Assert.True(Vector2.Distance(expected, actual) <= within, actual + " is not at " + expected);

	// one finger on each point
	static void Fingers(TouchPhase phase, params Vector2[] at)
	{
		// Replaces the whole touch array on each call, finger ids following the order of the
		// points and world points turned into screen points through the main camera; a finger left
		// out of a later call is simply no longer down.
		Input.touches = at.Select((p, i) => new Touch { fingerId = i, position = Camera.main.WorldToScreenPoint(p), phase = phase }).ToArray();
		EngineLoop.Step();
	}

	[Fact]
	public void DraggedSpiderWalksInsideItsWebPullingTheCentreAndThePinnedObjectAndIsResetOnRestart()
	{
		Spider spider = null;
		ConnectToWeb pin = null;
		GameplayManager gameplay = Play(level =>
		{
			// The web is centred at (0, 3) and the spider offset by (0.5, 0), so it starts at
			// (0.5, 3); the pin hangs at (-0.5, 3.5).
			spider = Scenes.AddSpiderWeb(level, new Vector2(0, 3), 1.5f, new Vector2(0.5f, 0));
			pin = Scenes.PinToWeb(spider, "Pin", new Vector2(-0.5f, 3.5f));
		}, new GameManager.Medal { hasMedal = true, useSpiders = true, spiders = 0 });
		Transform centre = spider.transform.parent.GetComponent<SpiderWeb>().center;
		Assert.True(gameplay.MedalCollectionCheck());

		// Already during the drag, the web's centre and the pin are pulled up and to the right of
		// where they started.
		Hold(spider.transform.position, new Vector2(1.2f, 3.6f));
		Assert.True(centre.position.x > 0.02f && centre.position.y > 3.02f, "centre at " + centre.position);
		Assert.True(pin.transform.position.x > -0.49f && pin.transform.position.y > 3.51f, "pin at " + pin.transform.position);
		EngineLoop.Run(0.5f);
		Near(new Vector2(1.2f, 3.6f), spider.transform.position);
		Release(new Vector2(1.2f, 3.6f));
		Assert.False(gameplay.MedalCollectionCheck());
		// dragged out of the web, it stops at the web's edge
		Hold(spider.transform.position, new Vector2(5f, 3.6f));
		EngineLoop.Run(1f);
		Release(new Vector2(5f, 3.6f));
		// The target (5, 3.6) lies outside the web; the spider ends with x between 1.3 and 1.5,
		// near 1.5 from the centre's x of 0.
		Assert.InRange(spider.transform.position.x, 1.3f, 1.5f);
		// Three seconds after the release the centre and the pin have settled back at their first
		// places.
		EngineLoop.Run(3f);
		Near(new Vector2(0, 3), centre.position);
		Near(new Vector2(-0.5f, 3.5f), pin.transform.position);

		QuickRestart();
		// Restart puts the spider back at (0.5, 3) within 0.01, and the medal passes again.
		Near(new Vector2(0.5f, 3f), spider.transform.position, 0.01f);
		Assert.True(gameplay.MedalCollectionCheck());
		NoErrors();
	}

	[Fact]
	public void ZapperAndSpikeSawKillTheSpiderDraggedIntoThemUntilRestart()
	{
		Spider spider = null;
		Play(level =>
		{
			spider = Scenes.AddSpiderWeb(level, new Vector2(0, 3), 1.5f, new Vector2(0.5f, 0));
			Scenes.AddSawBlade(level, new Vector2(-1f, 2f));
			Scenes.AddZapperBeam(level, new Vector2(0.5f, 4.2f), new Vector2(1f, 0.2f));
		});
		// The material is read once, so the same instance is checked again after the restart.
		Material material = spider.spiderMeshRenderer.material;
		// The drag to (0.5, 4.5) crosses the zapper beam at (0.5, 4.2); zapped, the spider is
		// burnt fully and its collider turned off.
		Hold(spider.transform.position, new Vector2(0.5f, 4.5f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(0.5f, 4.5f));
		Assert.True(spider.spiderAnimator.GetBool("Zapped"));
		Assert.Equal(1f, material.GetFloat("_BurnDegree"));
		Assert.False(spider.GetComponent<CircleCollider2D>().enabled);
		// dead, it walks no more
		Vector2 at = spider.transform.position;
		// With no frames run between press and lift, the dead spider stays within 0.05 of where it
		// died.
		Hold(at, new Vector2(-1f, 2f));
		Release(new Vector2(-1f, 2f));
		Near(at, spider.transform.position);

		QuickRestart();
		Assert.False(spider.spiderAnimator.GetBool("Zapped"));
		Assert.Equal(0f, material.GetFloat("_BurnDegree"));
		Assert.True(spider.GetComponent<CircleCollider2D>().enabled);
		// After the restart the spider is alive again and is dragged into the saw at (-1, 2).
		Hold(spider.transform.position, new Vector2(-1f, 2f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(-1f, 2f));
		Assert.True(spider.spiderAnimator.GetBool("Spiked"));
		// The pool's PieceEffects holds a single particle system after the spike death.
		Assert.Single(PoolManager.Instance.transform.Find("PieceEffects").GetComponentsInChildren<ParticleSystem>());
		// The count covers the whole test, in which the spider died twice.
		Assert.Equal(2, MasterAudio.playedSounds.Count(s => s == "sfx_spider_ouch"));
		NoErrors();
	}

	[Fact]
	public void TwoTonguesAroundTheSpiderSqueezeItAndOneHoldsTheSqueeze()
	{
		Spider spider = null;
		Play(level =>
		{
			spider = Scenes.AddSpiderWeb(level, new Vector2(0, 3), 1.5f, new Vector2(0, 0.3f));
			// The added character gives the level its second tongue, reached below as Tongue(1).
			Scenes.AddCharacter(level, new Vector2(5f, -1.5f), 12f);
		});
		CordManager.Cords[] tongues = { Tongue(0), Tongue(1) };
		Vector2 a = tongues[0].handleTransform.position, b = tongues[1].handleTransform.position;
		Vector2 toA = new Vector2(1.5f, 4.7f), toB = new Vector2(-1.5f, 4.7f);
		Fingers(TouchPhase.Began, a, b);
		// The loop runs 100 steps but interpolates over 40; Vector2.Lerp clamps past 1, so from
		// step 40 on both fingers rest on their targets for 60 more steps.
		for (int i = 1; i <= 100; i++) Fingers(TouchPhase.Moved, Vector2.Lerp(a, toA, i / 40f), Vector2.Lerp(b, toB, i / 40f));
		Assert.All(tongues, t => Assert.Contains(t.hits, h => h.movingCollider != null));
		Assert.Equal(1f, spider.spiderAnimator.GetFloat("Squeeze"));
		// While squeezed, animator layer 3 has a weight of 0.25.
		Assert.Equal(0.25f, spider.spiderAnimator.GetLayerWeight(3));
		// one tongue let go: the other holds the squeeze; both gone, it eases off
		for (int i = 0; i < 90; i++) Fingers(TouchPhase.Stationary, toA);
		// Only toA was passed, so the second finger is gone from the touches; after 90 steps its
		// tongue is back waiting while the first still keeps the squeeze at 1.
		Assert.Equal(CordManager.CordState.waiting, tongues[1].cordState);
		Assert.Equal(1f, spider.spiderAnimator.GetFloat("Squeeze"));
		// Release sends an Ended touch for the remaining finger; two seconds later the squeeze is
		// back to 0.
		Release(toA);
		EngineLoop.Run(2f);
		Assert.Equal(0f, spider.spiderAnimator.GetFloat("Squeeze"));
		NoErrors();
	}

	[Fact]
	public void SpiderKilledUnderOneTongueScaresThatTongueOnly()
	{
		Spider spider = null;
		Transform saw = null;
		Play(level =>
		{
			spider = Scenes.AddSpiderWeb(level, new Vector2(0, 3), 1.5f, new Vector2(0, 0.3f));
			Scenes.AddCharacter(level, new Vector2(5f, -1.5f), 12f);
			// The balloon at (3, -1) gives the second tongue something to wrap without touching
			// the spider.
			Scenes.AddBalloon(level, new Vector2(3f, -1f));
			saw = Scenes.AddSawBlade(level, new Vector2(-4f, 5f));
		});
		CordManager.Cords[] tongues = { Tongue(0), Tongue(1) };
		Vector2 a = tongues[0].handleTransform.position, b = tongues[1].handleTransform.position;
		Vector2 toA = new Vector2(1.5f, 4.7f), toB = new Vector2(1f, 3f);
		Fingers(TouchPhase.Began, a, b);
		for (int i = 1; i <= 100; i++) Fingers(TouchPhase.Moved, Vector2.Lerp(a, toA, i / 40f), Vector2.Lerp(b, toB, i / 40f));
		// the first tongue wraps the spider, the second only the balloon
		CircleCollider2D body = spider.GetComponent<CircleCollider2D>();
		Assert.Contains(tongues[0].hits, h => h.movingCollider == body);
		Assert.NotEmpty(tongues[1].hits);
		Assert.DoesNotContain(tongues[1].hits, h => h.movingCollider == body);
		// The saw, kept far away at (-4, 5) until now, is moved onto the spider.
		saw.position = spider.transform.position;
		// Ten frames with both fingers still down; only the tongue around the spider is scared,
		// the other keeps updating.
		for (int i = 0; i < 10; i++) Fingers(TouchPhase.Stationary, toA, toB);
		Assert.True(spider.spiderAnimator.GetBool("Spiked"));
		Assert.Equal(CordManager.DeathType.scared, tongues[0].deathType);
		Assert.Equal(CordManager.CordState.update, tongues[1].cordState);
		NoErrors();
	}

	[Fact]
	public void BalloonPoppedUnderTheSecondTongueLoopedTwiceAroundItFreesThatTongueOnly()
	{
		Balloon balloon = null;
		Transform saw = null;
		Play(level =>
		{
			balloon = Scenes.AddBalloon(level, new Vector2(0, 0));
			Scenes.AddBalloon(level, new Vector2(0, -3));
			Scenes.AddBalloon(level, new Vector2(-3.5f, 0));
			// The character adds the second tongue; the saw waits at (-4, 5) until the balloon is
			// to pop.
			Scenes.AddCharacter(level, new Vector2(5f, -1.5f), 20f);
			saw = Scenes.AddSawBlade(level, new Vector2(-4f, 5f));
		});
		CordManager.Cords[] tongues = { Tongue(0), Tongue(1) };
		Vector2 a = tongues[0].handleTransform.position, b = tongues[1].handleTransform.position;
		// the first tongue winds one and a half times around its balloon; the second goes over the top balloon, around
		// the one below it and back around the top one
		Vector2[] pathA = { a, new Vector2(-4.5f, 3.2f), new Vector2(-2.5f, 3.2f), new Vector2(-2.5f, 0.8f), new Vector2(-4.5f, 0.8f), new Vector2(-4.5f, 3.2f), new Vector2(-2.5f, 3.2f), new Vector2(-2.5f, 1f) };
		Vector2[] pathB = { b, new Vector2(2.5f, -2f), new Vector2(1.5f, 3.5f), new Vector2(-1.5f, 3.5f), new Vector2(-1.5f, 0.5f), new Vector2(1.5f, 0.5f), new Vector2(1.5f, -2.5f),
			new Vector2(-1.5f, -2.5f), new Vector2(-1.5f, 0.5f), new Vector2(1.5f, 0.5f), new Vector2(1.5f, 3f), new Vector2(-1f, 3.5f) };
		Vector2 toA = pathA[pathA.Length - 1], toB = pathB[pathB.Length - 1];
		Fingers(TouchPhase.Began, a, b);
		// Finger A walks its path segment by segment, 30 steps each, while finger B waits on its
		// handle; then B walks its path with A resting at its end.
		for (int s = 1; s < pathA.Length; s++)
			for (int i = 1; i <= 30; i++) Fingers(TouchPhase.Moved, Vector2.Lerp(pathA[s - 1], pathA[s], i / 30f), b);
		for (int s = 1; s < pathB.Length; s++)
			for (int i = 1; i <= 30; i++) Fingers(TouchPhase.Moved, toA, Vector2.Lerp(pathB[s - 1], pathB[s], i / 30f));
		// The first contact of the second tongue is a collider whose parent's parent is the
		// balloon's rigidbody; it is also the last contact with another collider between them, so
		// the tongue left that balloon and came back to it.
		CircleCollider2D ring = tongues[1].hits[0].movingCollider;
		Assert.Same(balloon.moveRigidbody.transform, ring.transform.parent.parent);
		Assert.Same(ring, tongues[1].hits.Last().movingCollider);
		Assert.Contains(tongues[1].hits, h => h.movingCollider != ring);
		// The first tongue's count is taken before the pop so it can be shown unchanged
		// afterwards; it has more contacts than the second.
		int held = tongues[0].hits.Count;
		Assert.True(held > tongues[1].hits.Count);
		// Popping this balloon frees the second tongue completely while the first keeps every
		// contact.
		saw.position = balloon.moveRigidbody.position;
		for (int i = 0; i < 60; i++) Fingers(TouchPhase.Stationary, toA, toB);
		Assert.True(balloon.balloonAnimator.GetBool("Popped"));
		Assert.Equal(CordManager.CordState.waiting, tongues[1].cordState);
		Assert.Empty(tongues[1].hits);
		Assert.Equal(CordManager.CordState.update, tongues[0].cordState);
		Assert.Equal(held, tongues[0].hits.Count);
		NoErrors();
	}

	[Fact]
	public void GumCatchesTheTongueOnlyWhenItPullsBackAndLetsGoWhenDraggedAroundForTheSolutionToGoOn()
	{
		Gum gum = null;
		Vector2 first = new Vector2(-2.5f, -1.5f), second = new Vector2(-2.5f, 0f);
		// Gums at (-2.5, -1.5) and (-2.5, 0); with a medal goal of no gum, a caught tongue fails
		// the check.
		GameplayManager gameplay = Play(level => { gum = Scenes.AddGum(level, first); Scenes.AddGum(level, second); },
			new GameManager.Medal { hasMedal = true, useGums = true, gums = 0 });
		// the level's solution (as bought): stick to the first gum, let go, stick to the second
		SolutionManager.SolutionStep Stick(Vector2 at, float time) =>
			Scenes.Step(SolutionManager.SolutionStepType.Gum, 0, Scenes.StandardMouth, time, 0f, at, Vector3.zero, at - Scenes.StandardMouth);
		// The three steps are for tongue 0 at times 1, 2 and 3; each Gum step runs from the
		// standard mouth to its gum, the last vector being the offset between them.
		Scenes.RegisterSolution(0, 2, false, Stick(first, 1f), Scenes.Step(SolutionManager.SolutionStepType.GumLetGo, 0, Vector3.zero, 2f), Stick(second, 3f));
		// Drawing the solution puts its markers into the pool, where the second gum's marker is
		// found below.
		SolutionManager.Instance.DrawLevelSolution();
		CordManager.Cords tongue = Tongue();
		// pulled out through the gum, the tongue is not caught
		Hold(tongue.handleTransform.position, new Vector2(0f, -1.5f), 40);
		// The held pull to (0, -1.5) passes the first gum without being caught.
		EngineLoop.Run(0.5f);
		Assert.False(gum.handleFollowPoint.gameObject.activeSelf);
		Assert.True(gameplay.MedalCollectionCheck());
		// let go, it is caught on its way back
		Release(new Vector2(0f, -1.5f));
		EngineLoop.Run(2f);
		// On release the returning tongue sticks to the first gum: handle within 0.7 of it, gum
		// scaled up to one, attach sound played.
		Assert.Equal(CordManager.CordState.stuck, tongue.cordState);
		Near(first, tongue.handleTransform.position, 0.7f);
		Assert.Equal(Vector3.one, gum.root.parent.localScale);
		Assert.Contains("sfx_gum_attach", MasterAudio.playedSounds);
		Assert.False(gameplay.MedalCollectionCheck());
		// Single finds the one marker named Gum that sits exactly on the second gum and throws if
		// there are none or several.
		Animator next = PoolManager.Instance.GetComponentsInChildren<SolutionObject>().Single(m => m.name.StartsWith("Gum") && (Vector2)m.transform.position == second).GetComponent<Animator>();
		Assert.True(next.GetBool("Active"));

		// taken and dragged around the gum, the tongue comes loose
		Hold(tongue.handleTransform.position, new Vector2(-2.5f, -2.4f), 20);
		// The stuck handle is dragged to (-2.5, -2.4), just below the first gum, and the detach
		// sound plays; after release the tongue is back waiting.
		EngineLoop.Run(0.5f);
		Assert.Contains("sfx_gum_detach", MasterAudio.playedSounds);
		Release(new Vector2(-2.5f, -2.4f));
		EngineLoop.Run(2f);
		Assert.Equal(CordManager.CordState.waiting, tongue.cordState);
		Assert.False(gum.handleFollowPoint.gameObject.activeSelf);
		// caught by the second gum, the solution's last step is done
		Hold(tongue.handleTransform.position, new Vector2(0f, 1.5f), 40);
		// Pulled towards (0, 1.5) and let go, the tongue sticks to the second gum and the marker
		// for that step goes out.
		EngineLoop.Run(0.5f);
		Release(new Vector2(0f, 1.5f));
		EngineLoop.Run(2f);
		Near(second, tongue.handleTransform.position, 0.7f);
		Assert.False(next.GetBool("Active"));

		QuickRestart();
		// Restart shrinks the gum back to scale zero and the medal passes again.
		Assert.Equal(Vector3.zero, gum.root.parent.localScale);
		Assert.True(gameplay.MedalCollectionCheck());
		NoErrors();
	}

	[Fact]
	public void CurvedSliderHandleFollowsTheDragAlongItsSplineBetweenCapsSquareToItsEnds()
	{
		CurvedSlider slider = null;
		// The handle starts at spline parameter 0.25, the first number passed to AddCurvedSlider.
		Play(level => slider = Scenes.AddCurvedSlider(level, 0.25f, new Vector2(-2, 3), new Vector2(0, 4), new Vector2(2, 3)));
		Spline spline = slider.spline;
		Slot slot = slider.GetComponentInChildren<Slot>();
		// Each cap stands square to the spline: the slider's caps point along the tangent turned
		// 90 degrees, the slot's along it turned -90, at parameters 0 and 1.
		Near(Quaternion.Euler(0, 0, 90) * spline.GetTangentToSpline(0), slider.startCap.up, 0.01f);
		Near(Quaternion.Euler(0, 0, 90) * spline.GetTangentToSpline(1), slider.endCap.up, 0.01f);
		Near(Quaternion.Euler(0, 0, -90) * spline.GetTangentToSpline(0), slot.startCap.up, 0.01f);
		Near(Quaternion.Euler(0, 0, -90) * spline.GetTangentToSpline(1), slot.endCap.up, 0.01f);
		Vector2 start = spline.GetPositionOnSpline(0.25f);

		// a press beside the handle moves nothing
		Hold(new Vector2(-3f, 4f), new Vector2(2f, 4f));
		Release(new Vector2(2f, 4f));
		// A press at (-3, 4) misses the handle, so dragging from there moves nothing, within
		// 0.001.
		Near(start, slider.handle.position, 0.001f);
		Hold(slider.handle.position, new Vector2(2f, 4f));
		EngineLoop.Run(0.5f);
		Release(new Vector2(2f, 4f));
		// The handle ends at the spline point closest to the finger at (2, 4), found through
		// GetClosestPointParam, which lies beyond x 1.
		Near(spline.GetPositionOnSpline(spline.GetClosestPointParam(new Vector3(2f, 4f))), slider.handle.position, 0.01f);
		Assert.True(slider.handle.position.x > 1f);

		QuickRestart();
		Near(start, slider.handle.position, 0.001f);
		NoErrors();
	}

	[Fact]
	public void BalloonLeansFromTheHandleBouncesWhenHitAndIsSqueezedByATongueAgainstItsNeighbour()
	{
		Balloon balloon = null, neighbour = null;
		Play(level =>
		{
			balloon = Scenes.AddBalloon(level, new Vector2(0, 0.5f));
			neighbour = Scenes.AddBalloon(level, new Vector2(0.75f, 0.5f));
		});
		Animator animator = balloon.balloonAnimator;
		Vector2 body = balloon.moveRigidbody.position;
		// The finger brings the tongue's handle onto the balloon and stays down, so the balloon
		// leans from it and records a hit.
		Hold(Tongue().handleTransform.position, body, 40);
		EngineLoop.Run(1.5f);
		Assert.NotEqual(Vector2.zero, new Vector2(animator.GetFloat("ReflectionX"), animator.GetFloat("ReflectionY")));
		Assert.NotEqual(Vector2.zero, new Vector2(animator.GetFloat("HitX"), animator.GetFloat("HitY")));
		// the neighbour alone only holds the squeeze; with the tongue wrapped around both press on it
		Assert.Equal(0f, animator.GetFloat("SqueezeRight"));
		// The still-held finger starts a new touch at the balloon and drags to (2, 4), wrapping
		// both balloons; this balloon then presses right on its neighbour, which presses left, and
		// its ReflectionY is 0.
		Hold(body, new Vector2(2f, 4f), 20);
		EngineLoop.Run(1f);
		Assert.Equal(0f, animator.GetFloat("ReflectionY"));
		Assert.Equal(1f, animator.GetFloat("SqueezeRight"));
		Assert.Equal(1f, neighbour.balloonAnimator.GetFloat("SqueezeLeft"));
		Assert.Equal(0f, animator.GetFloat("SqueezeLeft"));
		Release(new Vector2(2f, 4f));

		QuickRestart();
		// Restart clears the squeeze and the hit direction.
		Assert.Equal(0f, animator.GetFloat("SqueezeRight"));
		Assert.Equal(Vector2.zero, new Vector2(animator.GetFloat("HitX"), animator.GetFloat("HitY")));
		NoErrors();
	}
}
