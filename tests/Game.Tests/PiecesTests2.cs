// Level pieces II in play: buttons and what they switch, zappers, spikes, flies and tacks, tutorials,
// popcorn steam, tongue wrap and the character, each placed in a small level and used as the player would.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test opens its level through OpenAt, directly or via Open or Host, except the main-menu
/// test, which only starts the game.
/// </summary>
public class PiecesTests2 : GameTest
{
	/// <summary>
	/// These look their objects up by name on each use, so they find whatever the current scene
	/// holds; Body is the character's animator under _Info.
	/// </summary>
	static CordManager Cords => GameObject.Find("_CordManager").GetComponent<CordManager>();
	static GameplayManager Gameplay => GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
	static Animator Body => GameObject.Find("_Info").transform.Find("Character/Animator").GetComponent<Animator>();

	/// <summary>Starts the game and opens a standard level with the pieces added, as the level select does.</summary>
	static Scenes.Level Open(Action<Scenes.Level> pieces, GameManager.Medal medal = null) =>
		OpenAt("World1_Level_03", level => { Scenes.StandardLevel(level); pieces(level); }, medal);

	/// <summary>Starts the game and opens the host's level as the level select does.</summary>
	static Scenes.Level Host(string levelId) => OpenAt(levelId, Scenes.HostLevels[levelId]);

	static Scenes.Level OpenAt(string levelId, Action<Scenes.Level> fill, GameManager.Medal medal = null)
	{
		// The builder is registered before StartGame here; built is set only after fill has run,
		// so a level that never builds returns null.
		Scenes.Level built = null;
		Scenes.CustomLevels[levelId] = level => { fill(level); built = level; };
		StartGame();
		// The medal is written after StartGame, looked up by the level's id; with none given the
		// stored goal stays.
		if (medal != null) GameManager.Instance.GetLevel(levelId).medal = medal;
		Scenes.OpenLevel(levelId);
		// A fixed four seconds of play let the level open before the test acts; nothing checks
		// that play has begun.
		EngineLoop.Run(4f);
		return built;
	}

	/// <summary>The finger takes the tongue's handle and holds it at the point for the time; then lets go.</summary>
	static void Pull(Scenes.Level level, Vector2 to, float seconds = 2f, bool letGo = true)
	{
		// The finger goes down on the first handle, then jumps to the target in a single Moved
		// with no points between, and is held there for the seconds given.
		Player.Touch(level.handles[0].transform.position, TouchPhase.Began);
		EngineLoop.Step();
		Player.Touch(to, TouchPhase.Moved);
		EngineLoop.Run(seconds);
		// With letGo false the finger stays down, so the caller can check the held tongue.
		if (letGo) LetGo(to);
	}

	static void LetGo(Vector2 at)
	{
		// After the lift, one and a half seconds pass so the tongue can settle.
		Player.Touch(at, TouchPhase.Ended);
		EngineLoop.Run(1.5f);
	}

	[Fact]
	public void TonguePressesAButtonThatSwitchesItsTargetsUntilItLetsGo()
	{
		SpikeSaw saw = null; Translator mover = null; TweenObject tween = null; AnimatedObject animated = null; ActivatorObject button = null;
		Scenes.Level level = Open(l =>
		{
			saw = Scenes.AddSpikeSaw(l, new Vector2(3, 3));
			mover = Scenes.AddTranslator(l, new Vector2(3, -3), new Vector3(1, 0, 0));
			tween = Scenes.AddTween(l, new Vector2(-3, 3), new Vector2(-3, 4), 0.5f);
			animated = Scenes.AddAnimated(l, new Vector2(0, 3));
			// The button at (-2, -1.4) lies on the tongue's way to (1, -1.5); its five targets are
			// the saw with its cable, the mover, the tween inverted, the animated object and star
			// 2 toggled.
			button = Scenes.AddButton(l, new Vector2(-2, -1.4f), 7, false, Scenes.Target(saw, cable: saw.transform), Scenes.Target(mover),
				Scenes.Target(tween, inverse: true), Scenes.Target(animated), Scenes.Target(l.stars[2], toggle: true));
		}, new GameManager.Medal { hasMedal = true, useButtons = true, buttons = 0 });
		Star star = level.stars[2];
		// While the button is up, the inverted tween rests at its second point (-3, 4).
		Assert.Equal(new Vector3(-3, 4, 0), tween.transform.position);
		Assert.True(Gameplay.MedalCollectionCheck());
		Assert.False(button.activatorLights.on.enabled);

		// Held on the button: the saw is off, the mover stands at (2, -3), the tween at its first
		// point (-3, 3), the Move clip's speed is 0 and the star is off; the medal goal of no
		// button fails.
		Pull(level, new Vector2(1, -1.5f), 2f, letGo: false);
		Assert.True(button.activatorLights.on.enabled);
		Assert.False(button.activatorLights.off.enabled);
		Assert.False(saw.GetComponent<Animator>().GetBool("active"));
		Assert.Equal(new Vector3(2, -3, 0), mover.transform.position);
		Assert.Equal(new Vector3(-3, 3, 0), tween.transform.position);
		Assert.Equal(0f, animated.GetComponent<Animation>()["Move"].speed);
		Assert.False(star.GetComponent<CircleCollider2D>().enabled);
		Assert.True(star.GetComponent<Animator>().GetBool("deactivated"));
		Assert.False(Gameplay.MedalCollectionCheck());
		// The object named MiddlePoint sits below y 0.5 while the tongue is held.
		Transform middle = GameObject.Find("MiddlePoint").transform;
		Assert.True(middle.position.y < 0.5f);

		// Letting go reverses each switch: saw on, mover back at (3, -3), tween at (-3, 4), clip
		// speed 1, star collider on.
		LetGo(new Vector2(1, -1.5f));
		Assert.False(button.activatorLights.on.enabled);
		Assert.True(saw.GetComponent<Animator>().GetBool("active"));
		Assert.Equal(new Vector3(3, -3, 0), mover.transform.position);
		Assert.Equal(new Vector3(-3, 4, 0), tween.transform.position);
		Assert.Equal(1f, animated.GetComponent<Animation>()["Move"].speed);
		Assert.True(star.GetComponent<CircleCollider2D>().enabled);
		NoErrors();
	}

	[Fact]
	public void ButtonPressCompletesItsSolutionStepAndLocksASliderAndPokesTheCharacterWhileHeld()
	{
		Slider slider = null; ActivatorObject button = null;
		Scenes.Level level = Open(l =>
		{
			slider = Scenes.AddSlider(l, new Vector2(-1, 3), new Vector2(3, 3), 0.5f, true);
			Transform character = l.root.Find("Character");
			CharacterInteraction poke = Scenes.AddInteraction(character, character.Find("Animator").GetComponent<Animator>(), new Vector2(-7, 2), CharacterInteraction.NeededToActivate.Tap, "Poke Right Eye", "Holding Tongue", l.handles[0].transform);
			// The slider handle is one target with inverse set, the poke interaction the other;
			// the solution expects the button pressed at 0.5 s, then a standard tongue step.
			button = Scenes.AddButton(l, new Vector2(-2, -1.4f), 7, false, Scenes.Target(slider.target, inverse: true), Scenes.Target(poke));
			Scenes.RegisterSolution(0, 2, false, Scenes.Step(SolutionManager.SolutionStepType.ButtonPress, 7, button.transform.position, 0.5f), Scenes.StandardTongueStep(0, 2f));
		});
		SolutionManager.Instance.DrawLevelSolution();
		EngineLoop.Run(0.5f);
		// Returns the animator of the first marker whose name starts with the given text, or null
		// when there is none.
		Animator Marker(string name) => PoolManager.Instance.GetComponentsInChildren<SolutionObject>().FirstOrDefault(m => m.name.StartsWith(name))?.GetComponent<Animator>();
		Assert.True(Marker("ButtonPress").GetBool("Active"));
		SliderLocked locked = slider.GetComponentInChildren<SliderLocked>();
		Assert.False(locked.locked);

		Pull(level, new Vector2(1, -1.5f), 2f, letGo: false);
		Assert.True(locked.locked);
		Assert.True(Body.GetBool("Poke Right Eye"));
		// Once pressed, the ButtonPress marker is either gone or no longer lit, and the tongue's
		// marker is lit instead.
		Assert.False(Marker("ButtonPress")?.GetBool("Active") ?? false);
		Assert.True(Marker("Tongue").GetBool("Active"));

		LetGo(new Vector2(1, -1.5f));
		Assert.False(locked.locked);
		Assert.False(Body.GetBool("Poke Right Eye"));
		// After letting go, the lock and the poke end while the solution stays on show.
		Assert.True(SolutionManager.Instance.showingSolution);
		NoErrors();
	}

	[Fact]
	public void ZapperWarnsTurnsOnZapsATongueThatTouchesItAndComesBackAfterARestart()
	{
		ZapperOverride zapper = null;
		// The zapper line runs from (0, -0.5) to (0, -2.5), across the tongue's way to (1, -1.5).
		Scenes.Level level = Open(l => zapper = Scenes.AddZapper(l, new Vector2(0, -0.5f), new Vector2(0, -2.5f)));
		ZapperLine line = zapper.GetComponentInChildren<ZapperLine>();
		Assert.True(line.GetComponent<LineRenderer>().enabled);
		Assert.True(line.point1.onDots.activeSelf);
		// One second of pulling is enough: the handle's death state is zapped, and the character,
		// the fade and the skin texture all show it.
		Pull(level, new Vector2(1, -1.5f), 1f, letGo: false);
		Assert.Equal(CordManager.DeathType.zapped, Cords.GetHandleDeathState(level.handles[0].transform));
		Assert.True(Body.GetBool("Zapped"));
		Assert.True(TransitionManager.Instance.zappedFade.activeSelf);
		Assert.True(GameObject.Find("ZappedTongue").activeSelf);
		Material skin = Body.GetComponentInChildren<SkinnedMeshRenderer>().sharedMaterial;
		Assert.Equal("CharacterZapped", skin.mainTexture.name);
		LetGo(new Vector2(1, -1.5f));
		// Two seconds after the lift the skin, the fade and the animator are back to normal and
		// the tongue waits again.
		EngineLoop.Run(2f);
		Assert.Equal("Character", skin.mainTexture.name);
		Assert.False(TransitionManager.Instance.zappedFade.activeSelf);
		Assert.False(Body.GetBool("Zapped"));
		Assert.Equal(CordManager.CordState.waiting, Cords.GetState(level.handles[0].transform));
		// a restart turns the line off; the zapper's clip turns it back on after its warning
		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(3f);
		Assert.True(line.GetComponent<LineRenderer>().enabled);
		NoErrors();
	}

	[Fact]
	public void SpiderOnAButtonSwitchesTheZapperOffUntilItLeaves()
	{
		ZapperOverride zapper = null; ActivatorObject button = null;
		Scenes.Level level = Open(l => { zapper = Scenes.AddZapper(l, new Vector2(0, -0.5f), new Vector2(0, -2.5f)); button = Scenes.AddButton(l, new Vector2(3, 3), 4, true, Scenes.Target(zapper)); });
		ZapperLine line = zapper.GetComponentInChildren<ZapperLine>();
		GameObject onLight = button.transform.Find("Press/OnLight").gameObject;
		// A kinematic body tagged Spider with a 0.3 circle collider is placed on the button at (3,
		// 3.2), which presses it and switches the zapper off.
		Rigidbody2D spider = Scenes.Add<Rigidbody2D>("Spider");
		spider.tag = "Spider";
		spider.isKinematic = true;
		spider.gameObject.AddComponent<CircleCollider2D>().radius = 0.3f;
		spider.transform.position = new Vector2(3, 3.2f);
		EngineLoop.Run(0.2f);
		Assert.True(onLight.activeSelf);
		Assert.False(line.enabled);
		Assert.False(line.GetComponent<LineRenderer>().enabled);
		// With the zapper off, the tongue crosses its line and keeps updating.
		Pull(level, new Vector2(1, -1.5f), 1f, letGo: false);
		Assert.Equal(CordManager.CordState.update, Cords.GetState(level.handles[0].transform));

		// Moving the body off the button turns the light off and the line back on with its
		// warning; 1.5 s later the held tongue is zapped.
		spider.transform.position = new Vector2(3, 6);
		EngineLoop.Run(0.2f);
		Assert.False(onLight.activeSelf);
		Assert.True(line.enabled);
		Assert.True(line.point1.warningAnimation.isPlaying);
		EngineLoop.Run(1.5f);
		Assert.Equal(CordManager.DeathType.zapped, Cords.GetHandleDeathState(level.handles[0].transform));
		NoErrors();
	}

	[Fact]
	public void RestartReleasesAButtonOnceForEachOfItsTargets()
	{
		// Both stars are toggled by the button; after the restart each is active again with its
		// collider on.
		Scenes.Level level = Open(l => Scenes.AddButton(l, new Vector2(3, 3), 5, false, Scenes.Target(l.stars[0], toggle: true), Scenes.Target(l.stars[1], toggle: true)));
		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(3f);
		foreach (Star star in level.stars.Take(2))
		{
			Assert.False(star.GetComponent<Animator>().GetBool("deactivated"));
			Assert.True(star.GetComponent<CircleCollider2D>().enabled);
		}
		NoErrors();
	}

	[Fact]
	public void TranslatorStartingAtALaterStepStaysWhereItStoodOnARestart()
	{
		Translator mover = null;
		// startStep is set to 2 inside the builder; after the restart the mover is still at (3,
		// -3).
		Open(l => { mover = Scenes.AddTranslator(l, new Vector2(3, -3), new Vector3(1, 0, 0)); mover.startStep = 2; });
		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(3f);
		Assert.Equal(new Vector3(3, -3, 0), mover.transform.position);
		NoErrors();
	}

	[Fact]
	public void SpikesKillATongueAndShowTheirHit()
	{
		Spike spike = null;
		Scenes.Level level = Open(l => spike = Scenes.AddSpike(l, new Vector2(-1.5f, -1.5f)));
		// The spike at (-1.5, -1.5) is on the tongue's way; 0.7 s of pulling is enough for the
		// spike death.
		Pull(level, new Vector2(1, -1.5f), 0.7f, letGo: false);
		Assert.Equal(CordManager.DeathType.spiked, Cords.GetHandleDeathState(level.handles[0].transform));
		Assert.True(Body.GetBool("Spiked"));
		// The Ouch effect appears where the spike stands.
		GameObject ouch = GameObject.Find("Ouch(Clone)");
		Assert.True(ouch.activeSelf);
		Assert.Equal(spike.transform.position, ouch.transform.position);
		NoErrors();
	}

	[Fact]
	public void SpikeShadowsStayDownRightAsItTurnsAndItsTypePicksTipsAndShadow()
	{
		Spike spike = null;
		Open(l => spike = Scenes.AddSpike(l, new Vector2(2, 2)));
		// After a 90-degree turn and one step, the top shadow is at (2.05, 1.95), 0.05 right of
		// and 0.05 below the spike at (2, 2), within 1e-4.
		spike.transform.rotation = Quaternion.Euler(0, 0, 90);
		EngineLoop.Step();
		Assert.True(Vector3.Distance(new Vector3(2.05f, 1.95f, 0), spike.shadowTop.transform.position) < 1e-4f);
		// The top type hides the downward spikes and shows only the top shadow; the disabled type
		// deactivates the whole spike.
		spike.SetType(Spike.type.top);
		Assert.False(spike.spikeDown.activeSelf);
		Assert.True(spike.shadowTop.enabled && !spike.shadowSingle.enabled);
		spike.SetType(Spike.type.disabled);
		Assert.False(spike.gameObject.activeSelf);
	}

	[Fact]
	public void OverridesMoveATackAndTheFlyOnItFliesOffAsWhenTapped()
	{
		Translator mover = null; ActivateOverride inverted = null, straight = null; Fly fly = null;
		Open(l =>
		{
			mover = Scenes.AddTranslator(l, new Vector2(3, -3), new Vector3(1, 0, 0));
			// The tack rides on the mover at (3, -3) and the fly rests on it.
			Scenes.AddTack(mover.transform, new Vector2(3, -3));
			inverted = Scenes.Add<ActivateOverride>("Inverted", l.root);
			inverted.target = mover.transform;
			inverted.invert = true;
			straight = Scenes.Add<ActivateOverride>("Straight", l.root);
			straight.target = mover.transform;
			fly = Scenes.AddFly(l);
		});
		Animator flyAnimator = fly.flyAnimator;
		Assert.True(flyAnimator.gameObject.activeSelf);
		Assert.Equal(new Vector3(3, -3, 0), fly.transform.position);
		Assert.False(flyAnimator.GetBool("FlyOut"));
		// Tapping the fly makes it fly out at once, without running a frame.
		Player.Tap(new Vector2(3, -3));
		Assert.True(flyAnimator.GetBool("FlyOut"));

		Assert.True(Player.Click("Ingame_Restart"));
		EngineLoop.Run(3f);
		Assert.False(flyAnimator.GetBool("FlyOut"));
		// After the restart, the inverted override moves the mover one unit along (1, 0, 0) to (4,
		// -3) and the fly flies out as when tapped; the straight one brings it back to (3, -3).
		inverted.SendActivate();
		EngineLoop.Run(1f);
		Assert.Equal(new Vector3(4, -3, 0), mover.transform.position);
		Assert.True(flyAnimator.GetBool("FlyOut"));
		straight.SendActivate();
		EngineLoop.Run(1f);
		Assert.Equal(new Vector3(3, -3, 0), mover.transform.position);
		NoErrors();
	}

	[Fact]
	public void TutorialPlaysItsHintsFadesInHidesWhileATongueIsInItsTriggerAndSaysLetGoOnceItIsHeld()
	{
		// Host opens the level with its own builder, which holds the tutorial.
		Scenes.Level level = Host("World1_Level_02");
		Tutorial tutorial = level.root.GetComponentInChildren<Tutorial>();
		UIPanel panel = tutorial.GetComponent<UIPanel>();
		Assert.True(panel.alpha > 0.99f);
		Assert.Equal("Pull the tongue", tutorial.labelToChange.text);
		// Held, the tongue hides the panel, alpha under 0.01, and the label changes to Let go!;
		// letting go brings the panel back.
		Pull(level, new Vector2(1, -1.5f), 2f, letGo: false);
		Assert.True(panel.alpha < 0.01f);
		Assert.Equal("Let go!", tutorial.labelToChange.text);
		LetGo(new Vector2(1, -1.5f));
		Assert.True(panel.alpha > 0.99f);
		Assert.True(Player.Click("Ingame_Restart"));
		// 0.6 s after the restart the label is back at its first hint.
		EngineLoop.Run(0.6f);
		Assert.Equal("Pull the tongue", tutorial.labelToChange.text);
		NoErrors();
	}

	[Fact]
	public void FirstTutorialShowsTheHandMirrorsHoldingAndFinishesAtTheEnd()
	{
		FirstTutorial first = null;
		// The first tutorial's point is (1, -1.5), the same point the pull goes to.
		Scenes.Level level = Open(l => first = Scenes.AddFirstTutorial(l, new Vector2(1, -1.5f)));
		Animator hand = first.tutorialAnimator;
		Assert.True(hand.GetBool("active"));
		Pull(level, new Vector2(1, -1.5f), 2f, letGo: false);
		// Holding there sets both holding and finished; letting go clears holding only.
		Assert.True(hand.GetBool("holding"));
		Assert.True(hand.GetBool("finished"));
		LetGo(new Vector2(1, -1.5f));
		Assert.False(hand.GetBool("holding"));
		NoErrors();
	}

	[Fact]
	public void SteamLeansFromAPassingHandleAndTheWrapShowsOnTheCollectedPopcorn()
	{
		PopcornSteam steam = null; Fly fly = null;
		// A tack with a fly stands at (-2, -0.67); the pull to (4, 2.8) is held for three seconds.
		Scenes.Level level = Open(l => { steam = Scenes.AddSteamAndWrap(l.popcorns[0]); Scenes.AddTack(l.root, new Vector2(-2, -0.67f)); fly = Scenes.AddFly(l); });
		Transform wrap = level.popcorns[0].transform.Find("TongueWrap");
		Assert.False(fly.flyAnimator.GetBool("FlyOut"));
		Pull(level, new Vector2(4, 2.8f), 3f, letGo: false);
		Animator animator = steam.steamAnimator;
		// The steam leans: animator layer 1 gains weight and DirX is no longer zero.
		Assert.True(animator.GetLayerWeight(1) > 0f);
		Assert.NotEqual(0f, animator.GetFloat("DirX"));
		// The held finger moves onto the popcorn, which is collected; its wrap shows at full scale
		// and the fly has flown off.
		Player.Touch(level.popcorns[0].transform.position, TouchPhase.Moved);
		EngineLoop.Run(2f);
		Assert.True(level.popcorns[0].IsCollected());
		Assert.Equal(Vector3.one, wrap.localScale);
		Assert.True(fly.flyAnimator.GetBool("FlyOut"));
		NoErrors();
	}

	[Fact]
	public void StarCountsDownByItsUvOffsetGlaresAndPauses()
	{
		Star star = null;
		// A Counter sprite with the Star shader is added under star 2 and driven by AnimateUV; the
		// timer is 3 s.
		Open(l => { star = l.stars[2]; star.timer = 3f; Scenes.Add<SpriteRenderer>("Counter", star.transform).sharedMaterial = new Material(Shader.Find("Star")); star.gameObject.AddComponent<AnimateUV>().target = star.transform.Find("Counter").gameObject; });
		AnimateUV uv = star.GetComponent<AnimateUV>();
		Assert.True(star.glareParticle.isPlaying);
		// While the star counts down, the offset is below 0.
		Assert.True(uv.UVOffset.x < 0f);
		// Paused, the offset does not change over two seconds; unpaused, three more seconds end in
		// the Removed state with the collider off.
		star.Pause(true);
		float paused = uv.UVOffset.x;
		EngineLoop.Run(2f);
		Assert.Equal(paused, uv.UVOffset.x);
		star.Pause(false);
		EngineLoop.Run(3f);
		Assert.Equal("Removed", star.GetComponent<Animator>().CurrentState());
		Assert.False(star.GetComponent<CircleCollider2D>().enabled);
		NoErrors();
	}

	[Fact]
	public void StarThatAButtonSwitchesOnLaterCountsDownFromThen()
	{
		Star star = null;
		Scenes.Level level = Open(l =>
		{
			star = l.stars[2];
			// The star starts inactive and waits for the button to switch it on.
			star.startActive = false;
			star.timer = 3f;
			Scenes.Add<SpriteRenderer>("Counter", star.transform).sharedMaterial = new Material(Shader.Find("Star"));
			star.gameObject.AddComponent<AnimateUV>().target = star.transform.Find("Counter").gameObject;
			Scenes.AddButton(l, new Vector2(-2, -1.4f), 7, false, Scenes.Target(star, toggle: true));
		});
		AnimateUV uv = star.GetComponent<AnimateUV>();
		// The full three seconds of the timer pass before the press, yet the star is switched on
		// afterwards with its collider enabled.
		EngineLoop.Run(3f);
		Pull(level, new Vector2(1, -1.5f), 1f, letGo: false);
		Assert.True(star.GetComponent<CircleCollider2D>().enabled);
		// two seconds' grace, then half of the three-second countdown
		EngineLoop.Run(3.5f);
		Assert.InRange(uv.UVOffset.x, -0.35f, -0.15f);
		NoErrors();
	}

	[Fact]
	public void CharacterReactsToTapsAndPullsBlendsNearFullLengthAndWearsItsHat()
	{
		Scenes.Level level = Host("World1_Level_02");
		CharacterCustomization wearer = level.root.GetComponentInChildren<CharacterCustomization>();
		// The hat is chosen by broadcasting a customization change; one step later it is active
		// with its root joint at the head joint.
		Messenger.Broadcast("Customization Changed", CustomizationManager.CustomizationType.hat, "Hats/hat_top");
		EngineLoop.Step();
		Hat hat = wearer.GetComponentInChildren<Hat>();
		Assert.True(hat.hatAnimator.GetBool("Active"));
		Assert.Equal(wearer.headJoint.position, hat.rootJoint.position);

		// A tap at (-6.5, -1.5) pokes the right eye; a drag from (-7, -4) leftwards pulls the tail
		// with DirX below -1, and the lift ends it.
		Player.Tap(new Vector2(-6.5f, -1.5f));
		Assert.True(Body.GetBool("Poke Right Eye"));
		Player.Touch(new Vector2(-7f, -4f), TouchPhase.Began);
		EngineLoop.Step();
		Player.Touch(new Vector2(-8.5f, -4f), TouchPhase.Moved);
		EngineLoop.Run(0.2f);
		Assert.True(Body.GetBool("Pull Tail"));
		Assert.True(Body.GetFloat("DirX") < -1f);
		Player.Touch(new Vector2(-8.5f, -4f), TouchPhase.Ended);
		EngineLoop.Step();
		Assert.False(Body.GetBool("Pull Tail"));

		// The skin's _Blend is 10 at rest; pulled far to (7, -1.5) for three seconds it drops
		// below 10, and after letting go it climbs back to at least 10.
		Material skin = level.root.Find("Character/Animator/Mesh").GetComponent<SkinnedMeshRenderer>().materials[0];
		Assert.Equal(10f, skin.GetFloat("_Blend"));
		Pull(level, new Vector2(7f, -1.5f), 3f, letGo: false);
		Assert.True(skin.GetFloat("_Blend") < 10f);
		LetGo(new Vector2(7f, -1.5f));
		EngineLoop.Run(2f);
		Assert.True(skin.GetFloat("_Blend") >= 10f);
		NoErrors();
	}

	[Fact]
	public void MainMenuCharacterIdlesAndCanBePoked()
	{
		StartGame();
		// The menu character is found under MainScreenCharacter/Idles, its animator one level up
		// under Animator.
		MainScreenCharacter character = GameObject.Find("MainScreenCharacter/Idles").GetComponent<MainScreenCharacter>();
		Animator animator = character.transform.parent.Find("Animator").GetComponent<Animator>();
		Assert.Equal("Idles", animator.CurrentState());
		// Sending IDLEENDED picks another idle: a second later IdleIndex is above 0.
		character.SendEvent("IDLEENDED");
		EngineLoop.Run(1f);
		Assert.True(animator.GetFloat("IdleIndex") > 0f);
		// A tap on the character's parent position pokes the right eye.
		Player.Tap(character.transform.parent.position);
		Assert.True(animator.GetBool("Poke Right Eye"));
		// the poke clip ends with RESETINTERACTIONS: a second tap pokes again
		EngineLoop.Run(1.2f);
		Assert.False(animator.GetBool("Poke Right Eye"));
		Player.Tap(character.transform.parent.position);
		Assert.True(animator.GetBool("Poke Right Eye"));
		NoErrors();
	}
}
