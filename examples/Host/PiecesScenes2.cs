// Level pieces II, built in code as a level's prefabs would hold them (see PlayScenes.cs for the level builder):
// activator buttons and what they switch (spike saws, zappers, translators, tweens, animated objects, stars),
// zappers, spikes, flies and tacks, tutorials, popcorn steam, tongue wrap and the boss spline. Each builder adds
// one piece under a level's root; the host's levels (LevelScenes.cs) and the tests' Scenes.CustomLevels use them.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	static T At<T>(T component, Vector2 at) where T : Component
	{
		component.transform.position = at;
		return component;
	}

	static Transform Point(string name, Transform parent, Vector2 at)
	{
		Transform point = Obj(name, parent).transform;
		point.position = at;
		return point;
	}

	static BoxCollider2D Trigger(GameObject go, Vector2 size)
	{
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = size;
		box.isTrigger = true;
		return box;
	}

	/// <summary>A button the tongue presses (ActivatorButton with its outer collider) or, with spider set, one a
	/// spider presses; its lights, antenna and cable (drawn to each target with a cable target) and unique id.</summary>
	public static ActivatorObject AddButton(Level level, Vector2 at, int id, bool spider, params ActivatorObject.Target[] targets)
	{
		ActivatorObject activator = At(Add<ActivatorObject>("Button" + id, level.root), at);
		activator.gameObject.AddComponent<UniqueId>().SetId(id);
		activator.targets = new List<ActivatorObject.Target>(targets);
		activator.activatorLights.on = Sprite("LightOn", activator.transform);
		activator.activatorLights.on.enabled = false; // released: only the off light
		activator.activatorLights.off = Sprite("LightOff", activator.transform);
		activator.antenna = Obj("Antenna", activator.transform).transform;
		activator.antenna.localPosition = new Vector3(0, 1f, 0);
		GameObject cable = Obj("Cable", activator.transform);
		cable.AddComponent<MeshFilter>();
		cable.AddComponent<MeshRenderer>();
		Set(cable.AddComponent<RoundedCurveRenderer>(), "maxVertices", 16);
		foreach (string cap in new[] { "StartCap", "EndCap" })
			Add<Rigidbody2D>(cap, cable.transform).isKinematic = true;
		if (spider)
		{
			ActivatorButtonSpider press = Add<ActivatorButtonSpider>("Press", activator.transform);
			Trigger(press.gameObject, new Vector2(1f, 0.4f));
			press.onLight = Obj("OnLight", press.transform);
		}
		else
		{
			ActivatorButton press = Add<ActivatorButton>("Press", activator.transform);
			press.OffPosition = 0f;
			press.OnPosition = -0.2f;
			Trigger(press.gameObject, new Vector2(1f, 0.4f));
			Trigger(Add<ActivatorButtonOuterCollider>("OuterCollider", press.transform).gameObject, new Vector2(1.6f, 1f));
		}
		return activator;
	}

	public static ActivatorObject.Target Target(Component target, bool inverse = false, bool toggle = false, Transform cable = null)
		=> new ActivatorObject.Target { target = target.gameObject, inverseFunctionality = inverse, toggleFunctionality = toggle, cableTarget = cable };

	/// <summary>A spike saw: its animator's bools show it out or in, its spikes (SpikeCollider) kill a tongue.</summary>
	public static SpikeSaw AddSpikeSaw(Level level, Vector2 at, bool removeable = false)
	{
		SpikeSaw saw = At(Add<SpikeSaw>("SpikeSaw", level.root), at);
		saw.removeable = removeable;
		saw.gameObject.AddComponent<Animator>().SetBool("active", true);
		GameObject spikes = Obj("Spikes", saw.transform);
		spikes.AddComponent<CircleCollider2D>().isTrigger = true;
		spikes.GetComponent<CircleCollider2D>().radius = 0.5f;
		spikes.AddComponent<SpikeCollider>();
		NeedOuchEffect();
		return saw;
	}

	public static Translator AddTranslator(Level level, Vector2 at, Vector3 offset, int maxSteps = 0)
	{
		Translator translator = At(Add<Translator>("Translator", level.root), at);
		translator.translateOffset = offset;
		translator.maxSteps = maxSteps;
		translator.speed = 4f;
		return translator;
	}

	public static TweenObject AddTween(Level level, Vector2 from, Vector2 to, float duration)
	{
		TweenObject tween = At(Add<TweenObject>("Tween", level.root), from);
		TweenPosition position = tween.gameObject.AddComponent<TweenPosition>();
		position.from = from;
		position.to = to;
		position.duration = duration;
		position.ignoreTimeScale = false;
		return tween;
	}

	public static AnimatedObject AddAnimated(Level level, Vector2 at)
	{
		AnimatedObject animated = At(Add<AnimatedObject>("Animated", level.root), at);
		Animation animation = animated.gameObject.AddComponent<Animation>();
		var clip = new AnimationClip { name = "Move", length = 2f, wrapMode = WrapMode.Loop };
		animation.AddClip(clip, clip.name);
		return animated;
	}

	/// <summary>A zapper between two points: it warns, then its line turns on and kills a tongue that touches it;
	/// the zapper's clip (its Animation, which ZapperOverride switches with the line) keeps the line on while it plays.</summary>
	public static ZapperOverride AddZapper(Level level, Vector2 from, Vector2 to)
	{
		ZapperOverride zapper = Add<ZapperOverride>("Zapper", level.root);
		Animation animation = zapper.gameObject.AddComponent<Animation>();
		animation.AddClip(new AnimationClip { name = "Zapper", wrapMode = WrapMode.Loop }, "Zapper");
		animation.Play("Zapper");
		GameObject line = Obj("Line", zapper.transform);
		line.tag = "Zapper";
		line.AddComponent<LineRenderer>().positionCount = 2;
		line.GetComponent<LineRenderer>().sharedMaterial = new Material(Shader.Find("Zapper"));
		Trigger(line, new Vector2(1f, 0.2f));
		ZapperLine zapperLine = line.AddComponent<ZapperLine>();
		zapperLine.point1 = ZapperPoint(zapper.transform, from);
		zapperLine.point2 = ZapperPoint(zapper.transform, to);
		LegacyEvents.For(animation).While("Zapper", () => zapperLine.enabled = true);
		// the character's zapped clip ends the zap after a second; the tongue's pull-in clip then resets it
		CharacterAnimatorEvents relay = level.root.Find("Character/Animator").GetComponent<CharacterAnimatorEvents>();
		ClipEvents.For(relay.GetComponent<Animator>()).On("Zapped", true, 1f, () => relay.SendEvent("ENDZAPP"));
		ClipEvents.For(level.root.Find("Character/Tongue").GetComponent<Animator>()).On("Pull In", true, 0.5f, () => relay.SendEvent("RESETZAPP"));
		return zapper;
	}

	static ZapperLine.Point ZapperPoint(Transform zapper, Vector2 at)
	{
		var point = new ZapperLine.Point { point = At(Add<ZapperPoint>("Point", zapper), at).transform };
		point.lightBeam = Add<Animator>("LightBeam", point.point);
		point.onDots = Obj("OnDots", point.point);
		point.offDots = Obj("OffDots", point.point);
		point.warningAnimation = Add<Animation>("Warning", point.point);
		point.warningAnimation.AddClip(new AnimationClip { name = "Warning", wrapMode = WrapMode.Loop }, "Warning");
		point.sparkParticle = Add<ParticleSystem>("Sparks", point.point);
		return point;
	}

	/// <summary>A spike piece: a spike saw's killing spikes (see AddSpikeSaw), its four tips and four shadows.</summary>
	public static Spike AddSpike(Level level, Vector2 at)
	{
		Spike spike = AddSpikeSaw(level, at).gameObject.AddComponent<Spike>();
		spike.name = "Spike";
		spike.spikeLeft = Obj("Left", spike.transform);
		spike.spikeRight = Obj("Right", spike.transform);
		spike.spikeUp = Obj("Up", spike.transform);
		spike.spikeDown = Obj("Down", spike.transform);
		spike.shadowSingle = Sprite("ShadowSingle", spike.transform);
		spike.shadowMiddle = Sprite("ShadowMiddle", spike.transform);
		spike.shadowTop = Sprite("ShadowTop", spike.transform);
		spike.shadowBottom = Sprite("ShadowBottom", spike.transform);
		return spike;
	}

	/// <summary>The pool's "Ouch" effect that a spiked saw shows, added once to the pool manager.</summary>
	static void NeedOuchEffect()
	{
		PoolManager pools = PoolManager.Instance;
		if (pools.pools.Exists(p => p.type == PoolManager.ItemType.Effect)) return;
		GameObject ouch = EngineLoop.CreatePrefab("Ouch", go => go.AddComponent<ParticleSystem>());
		pools.pools.Add(new PoolManager.pool { poolName = "Effects", type = PoolManager.ItemType.Effect, root = pools.transform,
			prefabs = new List<PoolManager.pool.objects> { new PoolManager.pool.objects { name = "Ouch", prefab = ouch, inPool = new List<GameObject>() } } });
	}

	/// <summary>A tack a fly may land on, on the parent (a level's root or a moving piece).</summary>
	public static Tack AddTack(Transform parent, Vector2 at) => At(Add<Tack>("Tack", parent), at);

	/// <summary>A fly that lands on a tack or a button when it spawns; its trigger scares it off.</summary>
	public static Fly AddFly(Level level, float spawnChance = 100f)
	{
		Fly fly = Add<Fly>("Fly", level.root);
		fly.spawnChance = spawnChance;
		fly.flyAnimator = Add<Animator>("FlyModel", fly.transform);
		FlyTrigger trigger = Add<FlyTrigger>("FlyTrigger", fly.transform);
		trigger.fly = fly;
		trigger.clickMask = 1 << 0;
		trigger.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		trigger.GetComponent<CircleCollider2D>().radius = 0.4f;
		return fly;
	}

	/// <summary>A tutorial panel: its hint animations, the trigger a tongue hides it with, and a label that changes
	/// when the character's animator reaches a state.</summary>
	public static Tutorial AddTutorial(Level level, Vector2 triggerAt, Animator watch, string state)
	{
		Tutorial tutorial = Add<Tutorial>("Tutorial", level.root);
		tutorial.gameObject.AddComponent<UIPanel>();
		for (int i = 0; i < 2; i++)
			Add<Animation>("Hint" + i, tutorial.transform).AddClip(new AnimationClip { name = "Hint", length = 1f }, "Hint");
		Trigger(At(Add<TutorialTrigger>("Trigger", tutorial.transform), triggerAt).gameObject, new Vector2(1.5f, 1.5f));
		tutorial.changeLabelOnAnimatorState = true;
		tutorial.objectAnimator = watch;
		tutorial.animatorState = state;
		tutorial.labelToChange = Add<UILabel>("Label", tutorial.transform);
		tutorial.textIdToChangeTo = "TUTORIAL_RELEASE";
		tutorial.defaultTextId = "TUTORIAL_PULL";
		tutorial.labelToChange.text = Language.Get(tutorial.defaultTextId);
		return tutorial;
	}

	/// <summary>The first level's tutorial: a hand that shows the pull, mirrors holding and ends in the end trigger.</summary>
	public static FirstTutorial AddFirstTutorial(Level level, Vector2 endAt)
	{
		FirstTutorial tutorial = Add<FirstTutorial>("FirstTutorial", level.root);
		tutorial.tongueHandle = level.handles[0].transform;
		tutorial.tutorialAnimator = Add<Animator>("Hand", tutorial.transform);
		tutorial.endTrigger = Trigger(At(Add<FirstTutorialTrigger>("EndTrigger", tutorial.transform), endAt).gameObject, new Vector2(1.5f, 1.5f));
		return tutorial;
	}

	/// <summary>The popcorn's steam, which leans away from a handle passing through it, and its tongue wrap.</summary>
	public static PopcornSteam AddSteamAndWrap(GoalObject popcorn)
	{
		PopcornSteam steam = popcorn.steamCollider.gameObject.AddComponent<PopcornSteam>();
		steam.steamAnimator = steam.gameObject.AddComponent<Animator>();
		Add<TongueWrap>("TongueWrap", popcorn.transform);
		return steam;
	}

	/// <summary>A spot on the character the player taps, pulls or scratches (CharacterInteraction), following a point.</summary>
	public static CharacterInteraction AddInteraction(Transform character, Animator animator, Vector2 at, CharacterInteraction.NeededToActivate needed, string boolToActivate, string requiredState, Transform handle = null)
	{
		CharacterInteraction interaction = At(Add<CharacterInteraction>("Interaction" + needed, character), at);
		interaction.gameObject.AddComponent<CircleCollider2D>().radius = 0.5f;
		interaction.neededToActivate = needed;
		interaction.boolToActivate = boolToActivate;
		interaction.requiredStateToActivate = requiredState;
		interaction.characterAnimator = animator;
		interaction.followPoint = character;
		interaction.characterHandle = handle;
		return interaction;
	}

	/// <summary>The level character's extras: blending near the tongue's maximum length (CharacterBlend on its mesh)
	/// and its hat (CharacterCustomization on the head), which wears the equipped hat of the shop.</summary>
	public static CharacterCustomization AddCharacterExtras(Level level)
	{
		Transform character = level.root.Find("Character");
		CharacterBlend blend = character.Find("Animator/Mesh").gameObject.AddComponent<CharacterBlend>();
		blend.tongueBlend = character.Find("Tongue").GetComponent<MeshRenderer>();
		blend.tongueCapBlend = character.Find("Tongue/EndCap").GetComponent<SpriteRenderer>();
		blend.handleTransform = level.handles[0].transform;
		CharacterCustomization customization = Add<CharacterCustomization>("Customization", character);
		customization.headJoint = Obj("Head", character.Find("Animator")).transform;
		customization.headJoint.localPosition = new Vector3(0, 1f, 0);
		return customization;
	}

	/// <summary>The boss: a body that slides along a spline toward the tongue's end, turning the tongue's joint by a
	/// curve, and a spline whose nodes lean with the pulled tongue.</summary>
	public static SplineAnimatorClosestPoint AddBoss(Level level, Vector2 from, Vector2 to)
	{
		Transform tongue = level.root.Find("Character/Tongue");
		Spline spline = Add<Spline>("BossSpline", level.root);
		for (int i = 0; i < 3; i++) At(Add<SplineNode>("Node" + i, spline.transform), Vector2.Lerp(from, to, i / 2f));
		SplineAnimatorClosestPoint body = Add<SplineAnimatorClosestPoint>("Boss", level.root);
		body.spline = spline;
		body.target = level.handles[0].transform;
		body.tongueJoint = Obj("TongueJoint", level.root).transform;
		body.startCap = tongue.Find("StartCap");
		body.offset = new Vector3(0, 0.5f, 0);
		body.gameObject.AddComponent<SplineCurveValue>().curve = AnimationCurve.Linear(0, -30, 1, 30);
		SplineInterpolateNodes lean = body.gameObject.AddComponent<SplineInterpolateNodes>();
		lean.speed = 2f;
		lean.handle = level.handles[0].transform;
		lean.tongueStart = tongue.Find("TongueStart");
		lean.nodes = new List<SplineInterpolateNodes.Node> { new SplineInterpolateNodes.Node
		{
			point1 = Point("Low", level.root, from + Vector2.down), point2 = Point("High", level.root, from + Vector2.up),
			interpolationPoint = Point("Lean", level.root, from),
		} };
		return body;
	}

	/// <summary>The main menu's character: it idles, and the player may poke it (CharacterInteraction with the menu's camera);
	/// its poke clip ends with RESETINTERACTIONS, so it can be poked again.</summary>
	public static MainScreenCharacter AddMainScreenCharacter(Vector2 at)
	{
		Transform root = Obj("MainScreenCharacter").transform;
		root.position = at;
		Animator animator = Add<Animator>("Animator", root);
		MainScreenCharacter character = Add<MainScreenCharacter>("Idles", root);
		character.idleAnimations = 6;
		character.tongue = Obj("Tongue", root).transform;
		AddInteraction(root, animator, at, CharacterInteraction.NeededToActivate.Tap, "Poke Right Eye", "Idles");
		ClipEvents.For(animator).On("Poke Right Eye", true, 1f, () => character.SendEvent("RESETINTERACTIONS"));
		return character;
	}
}
