// Play: the scenes a level needs, built in code (Unity's scenes and prefabs are engine content):
// - "Gameplay": _GameplayManager, _CordManager, GameplayCamera (tag MainCamera), EndScreenCamera with the
//   end screen's character, and PlayLog (prints the layout and the tongue's states for typed input).
// - the world backgrounds "World_01_HD"/"World_01_SD"/... (LevelBackground, kept through LoadNextLevel),
//   the intro "Intro_HD"/"Intro_SD" (IntroSequence: plays IntroLength seconds, then "Done"), and one scene
//   per level id of Scenes.Worlds() (World1_Level_01..03, World1_BonusLevel_01, World2_Level_01..03), laid
//   out by Scenes.HostLevels (LevelScenes.cs).
// - the menus Ingame, Pause and EndScreen on the UI root, with the clip events their animations send.
// Level pieces (for the helpers who add balloons, spiders, gums, wheels, sliders, buttons, zappers, spikes,
// flies, solutions...): a level is built by Scenes.BuildLevel(fill): it makes the root "_Info" with its
// LevelInfo and calls fill(level); Scenes.StandardLevel(level) lays out the default level (one character
// with its mouth at StandardMouth, cordLength StandardCordLength, the popcorn at StandardPopcorn, stars at
// StandardStars: the first two on the straight line from the mouth to the popcorn, the third off it).
// A test registers its own content in place of the host's under a level id before loading it:
//   Scenes.CustomLevels["World1_Level_02"] = level => { Scenes.StandardLevel(level); /* add pieces under level.root */ };
// (EngineLoop.Reset clears CustomLevels). Pieces go under level.root, which is the scene's root; the helpers
// AddCharacter, AddPopcorn and AddStar add more of each. Objects the tongue wraps around sit on WrapLayer
// (CordManager.layerMask). Scenes.OpenLevel(levelId) loads a level as the level select's button does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static partial class Scenes
{
	public const int WrapLayer = 9;
	public const float IntroLength = 8f;
	public static readonly Vector2 StandardMouth = new Vector2(-5f, -1.5f);
	public static readonly Vector2 StandardPopcorn = new Vector2(4f, 1f);
	public static readonly Vector2[] StandardStars = { new Vector2(-1f, -0.389f), new Vector2(1.5f, 0.306f), new Vector2(0f, -3.5f) };
	public const float StandardCordLength = 12f;

	/// <summary>What a level scene holds, for the fill callbacks to add pieces to.</summary>
	public class Level
	{
		public Transform root;
		public LevelInfo info;
		public readonly List<Handle> handles = new List<Handle>();
		public readonly List<GoalObject> popcorns = new List<GoalObject>();
		public readonly List<Star> stars = new List<Star>();
	}

	/// <summary>Level content by level id, in place of the standard level; cleared by EngineLoop.Reset.</summary>
	public static readonly Dictionary<string, Action<Level>> CustomLevels = new Dictionary<string, Action<Level>>();
	static bool resetHooked;

	static partial void RegisterPlay()
	{
		if (!resetHooked) { resetHooked = true; EngineLoop.resetHandlers += () => CustomLevels.Clear(); }
		EngineLoop.RegisterScene("Gameplay", BuildGameplay);
		foreach (string quality in new[] { "_HD", "_SD" })
		{
			EngineLoop.RegisterScene("Intro" + quality, BuildIntro);
			EngineLoop.RegisterScene("World_01" + quality, () => BuildWorldBackground("World_01"));
			EngineLoop.RegisterScene("World_02" + quality, () => BuildWorldBackground("World_02"));
		}
		foreach (string id in HostLevels.Keys)
			EngineLoop.RegisterScene(id, () => BuildLevel(CustomLevels.TryGetValue(id, out Action<Level> fill) ? fill : HostLevels[id]));
	}

	/// <summary>Loads a level as the level select's button does: the level's world and id, then GameManager.LoadLevel.</summary>
	public static void OpenLevel(string levelId)
	{
		GameManager.Instance.currentWorldID = "World_0" + levelId.Substring(5, 1);
		GameManager.Instance.currentLevelID = levelId;
		GameManager.Instance.LoadLevel();
	}

	public static Level BuildLevel(Action<Level> fill)
	{
		var level = new Level { root = Obj("_Info").transform };
		level.info = level.root.gameObject.AddComponent<LevelInfo>();
		fill(level);
		return level;
	}

	public static void StandardLevel(Level level)
	{
		AddCharacter(level, StandardMouth, StandardCordLength);
		AddPopcorn(level, StandardPopcorn);
		foreach (Vector2 at in StandardStars) AddStar(level, at);
	}

	static T Set<T>(T component, string field, object value) where T : Component
	{
		typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
		return component;
	}

	static CurveLineRenderer Curve(GameObject go, int maxVertices)
	{
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Tongue"));
		CurveLineRenderer line = Set(go.AddComponent<CurveLineRenderer>(), "maxVertices", maxVertices);
		line.normal = Vector3.forward;
		line.startWidth = 0.3f;
		line.endWidth = 0.2f;
		return line;
	}

	static SpriteRenderer Sprite(string name, Transform parent)
	{
		SpriteRenderer sprite = Add<SpriteRenderer>(name, parent);
		sprite.sharedMaterial = new Material(Shader.Find("Sprite"));
		return sprite;
	}

	/// <summary>A character with its mouth at the point, laid out as CordManager.Start reads it:
	/// Character/Tongue (CurveLineRenderer, Animator; TongueStart, StartCap, EndCap)/TongueEnd/Handle and Character/Collider.</summary>
	public static Handle AddCharacter(Level level, Vector2 mouth, float cordLength)
	{
		Transform root = Obj("Character", level.root).transform;
		root.position = mouth;
		// the tongue and its handle come first, so that a touch on the handle finds the handle's collider
		GameObject tongue = Obj("Tongue", root);
		Animator tongueAnimator = tongue.AddComponent<Animator>();
		CurveLineRenderer line = Curve(tongue, 64);
		Transform tongueStart = Obj("TongueStart", tongue.transform).transform;
		line.tongueStartPoint = tongueStart;
		Sprite("StartCap", tongue.transform);
		Sprite("EndCap", tongue.transform);
		Transform tongueEnd = Obj("TongueEnd", tongue.transform).transform;
		tongueEnd.localPosition = new Vector3(0, -0.3f, 0);
		GameObject handleObject = Obj("Handle", tongueEnd);
		handleObject.tag = "Handle";
		handleObject.layer = 15;
		handleObject.AddComponent<Rigidbody2D>().gravityScale = 1.4f;
		CircleCollider2D handleCollider = handleObject.AddComponent<CircleCollider2D>();
		handleCollider.radius = 1.2f;
		SpringJoint2D joint = handleObject.AddComponent<SpringJoint2D>();
		joint.autoConfigureDistance = false;
		joint.distance = 0.3f;
		joint.connectedAnchor = mouth;
		Handle handle = handleObject.AddComponent<Handle>();
		tongueStart.gameObject.AddComponent<SplineAnimatorClosestPoint>().target = handle.transform;
		level.info.tongueLengths.Add(new LevelInfo.TongueLength { tongueHandle = handle, length = cordLength });

		GameObject cordCollider = Obj("Collider", root);
		cordCollider.tag = "Cord";
		cordCollider.AddComponent<Rigidbody2D>().isKinematic = true;
		cordCollider.AddComponent<EdgeCollider2D>();

		Transform body = Obj("Animator", root).transform;
		body.localPosition = new Vector3(0, -1f, 0);
		Animator animator = body.gameObject.AddComponent<Animator>();
		CharacterAnimatorEvents relay = body.gameObject.AddComponent<CharacterAnimatorEvents>();
		SkinnedMeshRenderer mesh = Add<SkinnedMeshRenderer>("Mesh", body);
		// the character's art is a blank placeholder texture, which a zap swaps for the zapped one
		Texture2D art = new Texture2D(1, 1) { name = "Character" };
		mesh.sharedMaterials = new[] { new Material(Shader.Find("Character")) { mainTexture = art }, new Material(Shader.Find("Character")) { mainTexture = art } };
		Character character = root.gameObject.AddComponent<Character>();
		character.handleCollider = handleCollider;
		character.blinkRandomMinMax = new Vector2(2f, 5f);
		character.rEye = Obj("EyeR", body).transform;
		character.lEye = Obj("EyeL", body).transform;
		root.gameObject.AddComponent<PlaySound>().sounds = new List<string> { "sfx_character_holding", "sfx_character_pull", "sfx_character_reset" };

		CharacterZapped zapped = Add<CharacterZapped>("Zapped", root);
		Curve(Obj("ZappedTongue", zapped.transform), 64);
		zapped.zappedTexture = new Texture2D(1, 1) { name = "CharacterZapped" };
		zapped.glowParticle = Obj("Glow", zapped.transform);
		zapped.tongueSparkParticle = Obj("Spark", zapped.transform);
		zapped.steamObject = Obj("Steam", zapped.transform);
		zapped.dustParticle = Add<ParticleSystem>("Dust", zapped.transform);

		// the character's clips: the level start shows the tongue; holding the tongue is a state of its own until it is
		// let go; the others end a pull, a chew and a reset
		tongueAnimator.gameObject.AddComponent<CharacterAnimatorEvents>();
		animator.Play("LevelStart");
		StateEvents.For(animator)
			.At("LevelStart", 0.3f, () => relay.SendEvent("ENABLETONGUE"))
			.At("LevelStart", 0.8f, () => relay.SendEvent("TONGUEENABLED"))
			.End("LevelStart", 1f, "Idle");
		ClipEvents.For(animator)
			.On("Start Pull", true, 0.2f, () => relay.SendEvent("PULLSTARTEDDONE"))
			.On("Chew Popcorn", true, 1f, () => relay.SendEvent("ATEPOPCORN"))
			.On("Holding Tongue", true, 0f, () => animator.Play("Holding Tongue"))
			.On("Holding Tongue", false, 0f, () => { if (animator.CurrentState() == "Holding Tongue") animator.Play("Idle"); });
		ClipEvents.For(tongueAnimator).On("Reset", true, 0.3f, () => relay.SendEvent("TONGUERESET"));
		level.handles.Add(handle);
		return handle;
	}

	public static GoalObject AddPopcorn(Level level, Vector2 at)
	{
		GoalObject popcorn = Add<GoalObject>("Popcorn", level.root);
		popcorn.transform.position = at;
		popcorn.gameObject.AddComponent<Animator>().SetBool("Active", true);
		CircleCollider2D exit = popcorn.gameObject.AddComponent<CircleCollider2D>();
		exit.radius = 0.8f;
		exit.isTrigger = true;
		BoxCollider2D steam = Add<BoxCollider2D>("Steam", popcorn.transform);
		steam.transform.localPosition = new Vector3(0, 1.5f, 0);
		steam.isTrigger = true;
		popcorn.steamCollider = steam;
		level.popcorns.Add(popcorn);
		return popcorn;
	}

	public static Star AddStar(Level level, Vector2 at)
	{
		Star star = Add<Star>("Star", level.root);
		star.tag = "Star";
		star.transform.position = at;
		star.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
		star.gameObject.AddComponent<Animator>();
		star.glareParticle = Add<ParticleSystem>("Glare", star.transform);
		star.setToActiveParticle = Add<ParticleSystem>("Activated", star.transform);
		star.glareTimer = 3f;
		level.stars.Add(star);
		return star;
	}

	// "Gameplay": the managers of a level, its camera and the end screen's camera with its character
	static void BuildGameplay()
	{
		GameplayManager gameplay = Add<GameplayManager>("_GameplayManager");
		gameplay.starSounds = new List<string> { "sfx_star_collected01", "sfx_star_collected02", "sfx_star_collected03" };
		CordManager cords = Add<CordManager>("_CordManager");
		cords.layerMask = 1 << WrapLayer;
		cords.lineMaterial = new Material(Shader.Find("Tongue"));
		cords.removeMovingPos = AnimationCurve.Linear(0, 0, 1, 1);
		cords.removeMovingSpeed = AnimationCurve.Linear(0, 1, 1, 1);

		Camera camera = Add<Camera>("GameplayCamera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		Camera endCamera = Add<Camera>("EndScreenCamera");
		endCamera.transform.position = new Vector3(100, 0, -10);
		endCamera.depth = 1;
		endCamera.gameObject.AddComponent<EndScreenCamera>();
		Transform endCharacter = Add<Animator>("EndScreenCharacter", endCamera.transform).transform;
		Add<MedalFollow>("MedalFollow", endCharacter);
		Add<PlayLog>("PlayLog");
	}

	static void BuildWorldBackground(string worldId)
	{
		Transform root = Obj("LevelBackground").transform;
		root.gameObject.AddComponent<DontDestroyOnLoad>();
		Add<Camera>("BackgroundCamera", root).transform.position = new Vector3(0, 0, -20);
		Sprite(worldId, root);
	}

	// the intro of the first level: it plays, then its animator reaches "Done"; holding the finger skips it
	static void BuildIntro()
	{
		IntroSequence intro = Add<IntroSequence>("Intro");
		Animator animator = intro.gameObject.AddComponent<Animator>();
		intro.introCamera = Add<Camera>("IntroCamera", intro.transform);
		intro.flyRenderer = Add<SkinnedMeshRenderer>("Fly", intro.transform);
		intro.zeroScaleTransforms.Add(Obj("Popcorn", intro.transform).transform);
		intro.popAnimators.Add(Add<Animator>("Pop", intro.transform));
		intro.skipSprite = Add<UISprite>("Skip", intro.transform);
		intro.skipAnimator = intro.skipSprite.gameObject.AddComponent<Animator>();
		intro.textAnchor = Obj("TextAnchor", intro.transform).transform;
		intro.textYAnchor = Obj("TextY", intro.transform).transform;
		intro.introMusic = intro.gameObject.AddComponent<AudioSource>();
		ClipEvents.For(animator)
			.On(null, true, IntroLength / 2, () => { intro.Pop(0); intro.SwitchFlyRenderQueue(); })
			.On(null, true, IntroLength, () => animator.Play("Done"));
	}

	static Animation Clip(Animation animation, string name, float length)
	{
		var clip = new AnimationClip { name = name, length = length };
		animation.playAutomatically = false;
		animation.AddClip(clip, name);
		animation.clip = clip;
		return animation;
	}

	static MedalBar AddMedalBar(Transform parent)
	{
		MedalBar bar = Add<MedalBar>("MedalBar", parent);
		Transform t = bar.transform;
		MedalBar.MedalInfo info = bar.medalInfo;
		info.root = Obj("MedalRoot", t);
		t = info.root.transform; // the bar's parts, hidden with it on a level without a medal
		info.frame = Add<UISprite>("Frame", t);
		info.goalOffset = 60f;
		info.sizes = new List<MedalBar.FrameSizes>
		{
			new MedalBar.FrameSizes { frameSize = 300, badgeOffsets = 100 },
			new MedalBar.FrameSizes { frameSize = 400, badgeOffsets = 150 },
			new MedalBar.FrameSizes { frameSize = 500, badgeOffsets = 200 },
		};
		info.twoGoalPluses = Obj("TwoPluses", t);
		info.threeGoalPluses = Obj("ThreePluses", t);
		info.infoRoot = Obj("Info", t).transform;
		info.medalRoot = Obj("Medal", t).transform;
		info.medalNotCollectedRoot = Obj("MedalNotCollected", t).transform;
		info.medalAnimation = Clip(Add<Animation>("MedalCollected", t), "MedalCollected", 1f);
		LegacyEvents.For(info.medalAnimation).At("MedalCollected", 0.5f, () => info.medalRoot.localScale = Vector3.one); // a won medal grows in
		info.medalFrame = Obj("MedalFrame", t).transform;
		// each goal's label under its goal's root, as the goal popup has it
		UILabel Goal(string name) => Add<UILabel>("Label", Obj(name, t).transform);
		UILabel time = Goal("TimeGoal"), score = Goal("ScoreGoal"), slider = Goal("SliderGoal"), gum = Goal("GumGoal"), button = Goal("ButtonGoal"),
			balloon = Goal("BalloonGoal"), spider = Goal("SpiderGoal"), wheel = Goal("WheelGoal");
		info.timeGoal = new MedalBar.TimeInfo { timeRoot = time.transform.parent, timeLabel = time };
		info.scoreGoal = new MedalBar.ScoreInfo { scoreRoot = score.transform.parent, scoreLabel = score };
		info.sliderGoal = new MedalBar.SliderInfo { sliderRoot = slider.transform.parent, sliderLabel = slider };
		info.gumGoal = new MedalBar.GumInfo { gumRoot = gum.transform.parent, gumLabel = gum };
		info.buttonGoal = new MedalBar.ButtonInfo { buttonRoot = button.transform.parent, buttonLabel = button };
		info.balloonGoal = new MedalBar.BalloonInfo { balloonRoot = balloon.transform.parent, balloonLabel = balloon };
		info.spiderGoal = new MedalBar.SpiderInfo { spiderRoot = spider.transform.parent, spiderLabel = spider };
		info.wheelGoal = new MedalBar.WheelInfo { wheelRoot = wheel.transform.parent, wheelLabel = wheel };
		info.starGoals = Enumerable.Range(0, 4).Select(i => Obj("StarGoal" + i, t).transform).ToList();
		return bar;
	}

	static partial void AddPlayMenus(Transform ui)
	{
		// Ingame: the level's label, stars, medal bar, solution button and hint, pause and quick restart
		Menu_Ingame ingame = AddMenu<Menu_Ingame>("Ingame", ui);
		Transform t = ingame.transform;
		ingame.levelLabel = Add<UILabel>("LevelLabel", t);
		ingame.levelNameLabel = Add<UILabel>("LevelName", t);
		ingame.levelIntroAnimation = Clip(Add<Animation>("LevelIntro", t), "LevelIntro", 1.5f);
		LegacyEvents.For(ingame.levelIntroAnimation).At("LevelIntro", 0.5f, ingame.LevelStarted);
		ingame.solutionButton = Obj("Ingame_Solution", t);
		ingame.solutionButton.AddComponent<Animator>();
		Button(ingame.solutionButton, ingame, "OnClickSolution");
		ingame.solutionAmount = Add<UILabel>("SolutionAmount", ingame.solutionButton.transform);
		ingame.solutionHighlight = Clip(Add<Animation>("SolutionHighlight", t), "SolutionHighlight", 1f);
		ingame.medalBar = AddMedalBar(t);
		ingame.medalBarAnimation = Clip(ingame.medalBar.gameObject.AddComponent<Animation>(), "MedalBarIn", 0.5f);
		ingame.hintBubble = Add<HintBubble>("HintBubble", t);
		ingame.hintBubble.bubble = Obj("Bubble", ingame.hintBubble.transform);
		ingame.hintBubble.bubble.SetActive(false);
		ingame.stars = Enumerable.Range(1, 3).Select(i => Add<UISprite>("Ingame_Star" + i, t)).ToList();
		Button(Obj("Ingame_Pause", t), ingame, "OnClickPause");
		Button(Obj("Ingame_Restart", t), ingame, "OnClickQuickRestart");

		// Pause: time stops once the menu is in
		Menu_Pause pause = AddMenu<Menu_Pause>("Pause", ui);
		pause.pauseDelay = 0.5f;
		pause.medalBar = AddMedalBar(pause.transform);
		Button(Obj("Pause_Play", pause.transform), pause, "OnClickPlay");
		Button(Obj("Pause_Restart", pause.transform), pause, "OnClickRestart");
		Button(Obj("Pause_LevelSelect", pause.transform), pause, "OnClickLevelSelect");
		Button(Obj("Pause_MedalGoal", pause.transform), pause, "OnClickMedalGoal");

		// EndScreen: its move-in clip brings the character in and starts the score count; the score title's clip switches the goal
		Menu_EndScreen end = AddMenu<Menu_EndScreen>("EndScreen", ui);
		t = end.transform;
		end.stars = Enumerable.Range(1, 3).Select(i => Obj("EndScreen_Star" + i, t)).ToList();
		end.nextLevelButton = Obj("EndScreen_Next", t);
		Button(end.nextLevelButton, end, "OnClickNext");
		Button(Obj("EndScreen_Restart", t), end, "OnClickRestart");
		Button(Obj("EndScreen_LevelSelect", t), end, "OnClickLevelSelect");
		Button(Obj("EndScreen_MedalGoal", t), end, "OnClickMedalGoal");
		end.removeAdsButton = Obj("EndScreen_RemoveAds", t);
		Button(end.removeAdsButton, end, "OnClickRemoveAds");
		end.characterMedal = Obj("CharacterMedal", t);
		end.medalParticle = Obj("MedalParticle", t);
		end.scoreLabel = Add<UILabel>("EndScreen_Score", t);
		end.scoreTitleLabel = Add<UILabel>("EndScreen_ScoreTitle", t);
		Animation title = Clip(end.scoreTitleLabel.gameObject.AddComponent<Animation>(), "ScoreTitle", 0.4f);
		CountScoreSwitchTitle switchTitle = end.scoreTitleLabel.gameObject.AddComponent<CountScoreSwitchTitle>();
		switchTitle.endscreen = end;
		LegacyEvents.For(title).At("ScoreTitle", 0.2f, switchTitle.SwitchGoal);
		end.highscoreSwitcher = Add<HighscoreSwitcher>("Highscore", t);
		end.highscoreSwitcher.scoreLabel = end.scoreLabel;
		EndscreenMedal medal = Add<EndscreenMedal>("EndScreenMedal", t);
		medal.medalAnimator = Add<Animator>("MedalModel", medal.transform);
		medal.meshRenderer = Add<SkinnedMeshRenderer>("Mesh", medal.medalAnimator.transform);
		medal.gravityPoint = Obj("GravityPoint", medal.transform).transform;
		medal.gravityAnchor = Obj("GravityAnchor", medal.transform).transform;
		medal.springAnchor = Add<Rigidbody2D>("SpringAnchor", medal.transform);
		medal.springAnchor.isKinematic = true;
		end.endscreenMedal = medal;
		end.medalBar = AddMedalBar(t);
		SeasonMenuReskinn skin = Add<SeasonMenuReskinn>("SeasonSkin", t); // the season's end screen asset in place of the default
		skin.placement = SeasonManager.ResourcePlacement.endscreen;
		skin.defaultAsset = Obj("DefaultSkin", skin.transform);
		CountScore count = end.gameObject.AddComponent<CountScore>();
		count.endScreen = end;
		LegacyEvents.For(end.GetComponent<Animation>())
			.At("EndScreen_In", 0.1f, count.DeactivateIngameCamera)
			.At("EndScreen_In", 0.4f, count.StartCount)
			.At("EndScreen_In", 0.45f, count.CheckMedal);

		// the slow motion overlay the solution manager resets when a level ends
		SolutionManager solutions = ui.Find("SolutionManager").GetComponent<SolutionManager>();
		if (!solutions.slowMotionAnimator) solutions.slowMotionAnimator = Add<Animator>("SlowMotion", ui);

		// the transition panel's clips: restart and next level call back half way and end in "Idle"
		TransitionManager transition = ui.Find("TransitionPanel").GetComponent<TransitionManager>();
		StateEvents.For(transition.GetComponent<Animator>())
			.At("Restart", 0.4f, () => transition.Event(TransitionManager.TransitionType.restart))
			.End("Restart", 0.8f, "Idle")
			.At("NextLevel", 0.4f, () => transition.Event(TransitionManager.TransitionType.nextLevel))
			.End("NextLevel", 0.8f, "Idle");
	}
}

/// <summary>The host's part of an Animator's clips by state: events at times into a state the animator is in
/// (Play of the same state again starts it over) and the state a clip moves on to when it ends.</summary>
public class StateEvents : MonoBehaviour
{
	public Animator animator;
	readonly List<(string state, float time, Action fire)> events = new List<(string, float, Action)>();
	readonly Dictionary<string, (float length, string next)> ends = new Dictionary<string, (float, string)>();
	string current;
	float elapsed, written;

	public StateEvents At(string state, float time, Action fire) { events.Add((state, time, fire)); return this; }
	public StateEvents End(string state, float length, string next) { ends[state] = (length, next); return this; }

	void Update()
	{
		string now = animator.CurrentState();
		if (now != current || animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 1e-6f < written) { current = now; elapsed = written = 0; }
		if (now == null) return;
		float before = elapsed;
		elapsed += animator.updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
		foreach (var e in events.Where(e => e.state == now && before < e.time && elapsed >= e.time).ToList())
		{
			e.fire();
			if (animator.CurrentState() != now || animator.GetCurrentAnimatorStateInfo(0).normalizedTime + 1e-6f < written) return;
		}
		if (ends.TryGetValue(now, out var end) && elapsed >= end.length) { animator.Play(end.next); return; }
		written = ends.TryGetValue(now, out end) ? elapsed / end.length : 0;
		animator.Play(now, 0, written);
	}

	public static StateEvents For(Animator animator)
	{
		StateEvents events = animator.gameObject.AddComponent<StateEvents>();
		events.animator = animator;
		return events;
	}
}

/// <summary>The host's part of a legacy Animation's clips: an event at a time into a clip while it plays, and
/// what a clip's curve holds every frame while it plays on the enabled Animation.</summary>
public class LegacyEvents : MonoBehaviour
{
	public Animation target;
	readonly List<(string clip, float time, Action fire)> events = new List<(string, float, Action)>();
	readonly List<(string clip, Action hold)> curves = new List<(string, Action)>();
	readonly HashSet<int> fired = new HashSet<int>();

	public LegacyEvents At(string clip, float time, Action fire) { events.Add((clip, time, fire)); return this; }
	public LegacyEvents While(string clip, Action hold) { curves.Add((clip, hold)); return this; }

	void LateUpdate()
	{
		foreach (var (clip, hold) in curves) if (target.enabled && target.IsPlaying(clip)) hold();
		for (int i = 0; i < events.Count; i++)
		{
			AnimationState state = target[events[i].clip];
			if (state == null || !state.enabled || state.time < events[i].time) { if (state == null || !state.enabled) fired.Remove(i); continue; }
			if (fired.Add(i)) events[i].fire();
		}
	}

	public static LegacyEvents For(Animation animation)
	{
		LegacyEvents events = animation.gameObject.AddComponent<LegacyEvents>();
		events.target = animation;
		return events;
	}
}

/// <summary>Prints what a player at the host needs to play by typed input: where the handles, popcorn and
/// stars are, the tongues' states as they change, and the score when the level ends.</summary>
public class PlayLog : MonoBehaviour
{
	readonly Dictionary<int, CordManager.CordState> states = new Dictionary<int, CordManager.CordState>();
	CordManager cords;
	GameplayManager gameplay;
	int stars = -1;
	bool scored;

	static string At(Vector3 p) => "(" + p.x.ToString("0.##") + ", " + p.y.ToString("0.##") + ")";

	void Start()
	{
		cords = GameObject.Find("_CordManager").GetComponent<CordManager>();
		gameplay = GameObject.Find("_GameplayManager").GetComponent<GameplayManager>();
		Debug.Log("level " + GameManager.Instance.currentLevelID + ": popcorn at " + string.Join(", ", FindObjectsOfType<GoalObject>().Select(g => At(g.transform.position)))
			+ "; stars at " + string.Join(", ", FindObjectsOfType<Star>().Select(s => At(s.transform.position))));
	}

	void Update()
	{
		List<CordManager.Cords> tongues = cords.GetTongues();
		for (int i = 0; i < tongues.Count; i++)
		{
			if (states.TryGetValue(i, out CordManager.CordState last) && last == tongues[i].cordState) continue;
			states[i] = tongues[i].cordState;
			Debug.Log("tongue " + i + ": " + tongues[i].cordState + ", handle at " + At(tongues[i].handleTransform.position) + ", length " + tongues[i].cordLength.ToString("0.#") + " of " + tongues[i].maxCordLength);
		}
		if (gameplay.starsActivated != stars) { stars = gameplay.starsActivated; Debug.Log("stars lit: " + stars); }
		if (gameplay.GetState() == GameplayState.gameOver && !scored)
		{
			GameplayManager.Score score = gameplay.ReturnScore();
			Debug.Log("level complete: " + gameplay.starsCollected + " stars, score " + score.totalScore + " (stars " + score.starBonus + ", time " + score.timeBonus + ")");
		}
		scored = gameplay.GetState() == GameplayState.gameOver;
	}
}
