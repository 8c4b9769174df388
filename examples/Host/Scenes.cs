// The host's part of the scenes: Unity's scenes are engine content and are not in this repository, so
// each builder makes the few objects a scene would hold, under the names the scripts look up, and the
// host registers it under the scene's name. Other files of this class add their scenes' parts through
// the partial hooks below.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
	public static GameObject Obj(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent, false);
		return go;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component => Obj(name, parent).AddComponent<T>();

	/// <summary>Registers every scene builder; the game starts when the host loads "Startup".</summary>
	public static void Register()
	{
		EngineLoop.RegisterScene("Startup", BuildStartup);
		EngineLoop.RegisterScene("UI", BuildUI);
		EngineLoop.RegisterScene("Menu", BuildMenu);
		RegisterPlay();
	}

	/// <summary>Registers the scenes and loads the first one, as the player does at launch.</summary>
	public static void Launch()
	{
		Register();
		SceneManager.LoadScene("Startup");
	}

	static partial void RegisterPlay();
	static partial void AddPlayMenus(Transform ui);
	static partial void AddMenuPopups(Transform ui);
	static partial void AddShopPopups(Transform ui);
	static partial void AddServicePopups(Transform ui);
	static partial void AddSolutionPopups(Transform ui);
	static partial void AddMenuScreens(Transform menuBackground, BackgroundManager backgroundManager);
	static partial void AddOptionsScreen(Transform menuBackground, BackgroundManager backgroundManager);

	// The first scene: the splash and credits sequence.
	static void BuildStartup()
	{
		Startup startup = Add<Startup>("Startup");
		startup.animator = startup.gameObject.AddComponent<Animator>();
		foreach (string label in new[] { "First", "Last", "Label_AGameBy", "Label_MusicBy", "Label_Composer" })
			Obj(label, startup.transform);
		// the startup clip: it loads the game part way through, waits for the load, moves to the start and ends
		ClipEvents.For(startup.animator)
			.On(null, true, 1.5f, () => startup.SendMessage("StartLoading"))
			.On("loaded", true, 1f, () => startup.SendMessage("MoveToStart"))
			.On("loaded", true, 1.5f, () => startup.animator.Play("Done"));

		Add<MessengerHelper>("MessengerHelper");
	}

	/// <summary>The game's two small worlds (levels laid out in LevelScenes.cs) and, last, the entry that the world
	/// select shows as its social page: it never unlocks by stars, and its one level keeps the code's level lookups whole.</summary>
	public static List<GameManager.World> Worlds() => new List<GameManager.World>
	{
		new GameManager.World
		{
			worldName = "World 1", unlocked = true, starsToUnlock = 0, worldSprite = "WorldSprites/World1",
			levels = new List<GameManager.Level>
			{
				new GameManager.Level { levelName = "First", medal = new GameManager.Medal() },
				new GameManager.Level { levelName = "Second", medal = new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 2 } },
				new GameManager.Level { levelName = "Third", medal = new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 3, useBalloons = true, balloons = 0 } },
				new GameManager.Level { levelName = "Bonus", isBonusLevel = true, medalsNeededToUnlock = 1, medal = new GameManager.Medal { hasMedal = true, useSliders = true, sliders = 0 } },
			},
		},
		new GameManager.World
		{
			worldName = "World 2", starsToUnlock = 6, worldSprite = "WorldSprites/World2",
			levels = new List<GameManager.Level>
			{
				new GameManager.Level { levelName = "First", medal = new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 3 } },
				new GameManager.Level { levelName = "Second", medal = new GameManager.Medal { hasMedal = true, starsAsGoal = true, starGoal = 3, useWheels = true, wheels = 1 } },
				new GameManager.Level { levelName = "Third", medal = new GameManager.Medal { hasMedal = true, useSpiders = true, spiders = 1 } },
			},
		},
		new GameManager.World
		{
			worldName = "Social", starsToUnlock = 1000, worldSprite = "WorldSprites/Social",
			levels = new List<GameManager.Level> { new GameManager.Level { levelName = "Social", medal = new GameManager.Medal() } },
		},
	};

	// "UI": the managers, the UI manager with its menus and popups, the transition panel and the UI camera,
	// under one root that outlives the level loads, and the managers that keep themselves alive.
	static void BuildUI()
	{
		Transform ui = Obj("UI").transform;
		ui.gameObject.AddComponent<DontDestroyOnLoad>();

		Add<DebugSettings>("DebugSettings", ui);
		GameManager game = Add<GameManager>("GameManager", ui);
		game.worlds = Worlds();
		game.gameObject.AddComponent<InternetReachabilityVerifier>();
		Add<SolutionManager>("SolutionManager", ui);
		Add<PoolManager>("_PoolManager", ui);
		Add<CustomizationManager>("CustomizationManager", ui);
		Add<TransactionManager>("TransactionManager", ui);
		Add<SeasonManager>("SeasonManager", ui);
		Add<GameServiceManager>("GameServiceManager", ui);
		Add<Prime31.PushManager>("PushManager", ui);
		Add<MusicManager>("MusicManager", ui);
		Add<DarkTonic.MasterAudio.PlaylistController>("PlaylistController_Menu", ui);
		Add<DarkTonic.MasterAudio.PlaylistController>("PlaylistController_Ingame", ui);

		Camera camera = Add<Camera>("UICamera", ui);
		camera.gameObject.AddComponent<UICamera>();

		UIManager uiManager = Add<UIManager>("UIManager", ui);
		uiManager.popupFade = Add<Animator>("PopupFade", ui);
		TransitionManager transition = Add<TransitionManager>("TransitionPanel", ui);
		transition.gameObject.AddComponent<Animator>();
		transition.zappedFade = Obj("ZappedFade", transition.transform);

		// the load screen's clip calls MovedIn when it has covered the screen and MovedOut when it has left
		Menu_LoadScreen loadScreen = Add<Menu_LoadScreen>("LoadScreen", ui);
		Animator loadAnimator = loadScreen.gameObject.AddComponent<Animator>();
		loadAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
		ClipEvents.For(loadAnimator)
			.On("active", true, 0.5f, () => loadScreen.MovedIn())
			.On("active", false, 0.5f, () => loadScreen.MovedOut());
		LevelManager levelManager = Add<LevelManager>("_LevelManager", ui);
		levelManager.loadscreenAnimation = loadAnimator;

		AdManager ads = Add<AdManager>("AdManager");
		ads.worldTimes = new List<AdManager.WorldItem>
		{
			new AdManager.WorldItem { worldId = "World_02", levels = new List<AdManager.LevelItem>
			{
				new AdManager.LevelItem { levelId = "World2_Level_01", waitTime = 60f, timeReward = 30f },
				new AdManager.LevelItem { levelId = "World2_Level_02", waitTime = 10f, timeReward = 10f },
				new AdManager.LevelItem { levelId = "World2_Level_03", waitTime = 10f, timeReward = 10f },
			} },
		};
		Add<QualityManager>("QualityManager");

		AddPlayMenus(ui);
		AddMenuPopups(ui);
		AddShopPopups(ui);
		AddServicePopups(ui);
		AddSolutionPopups(ui);
	}

	/// <summary>A menu the UI manager pushes in and out: a Menu with one move animation of the given length.</summary>
	public static T AddMenu<T>(string menuID, Transform ui, float length = 0.5f) where T : Component
	{
		GameObject go = Obj(menuID, ui);
		go.AddComponent<Menu>().menuID = menuID;
		MenuAnimation move = go.AddComponent<MenuAnimation>();
		move.moveInAnimation = new AnimationClip { name = menuID + "_In", length = length };
		move.moveOutAnimation = new AnimationClip { name = menuID + "_Out", length = length };
		return go.AddComponent<T>();
	}

	/// <summary>A popup the UI manager pops in and out: a Popup with one animation of the given length.</summary>
	public static T AddPopup<T>(string popupID, Transform ui, float length = 0.3f) where T : Component
	{
		GameObject go = Obj(popupID, ui);
		go.AddComponent<Popup>().popupID = popupID;
		go.AddComponent<Animation>();
		PopupAnimation pop = go.AddComponent<PopupAnimation>();
		pop.popInAnimation = new AnimationClip { name = popupID + "_In", length = length };
		pop.popOutAnimation = new AnimationClip { name = popupID + "_Out", length = length };
		return go.AddComponent<T>();
	}

	/// <summary>An NGUI button on the object that calls the target's method when clicked.</summary>
	public static UIButton Button(GameObject go, MonoBehaviour target, string method)
	{
		UIButton button = go.AddComponent<UIButton>();
		button.onClick.Add(new EventDelegate(target, method));
		return button;
	}

	// "Menu": the 3D menu background with its camera positions, the main menu and its character.
	static void BuildMenu()
	{
		Transform root = Obj("MenuBackground").transform;
		Camera camera = Add<Camera>("BackgroundCamera", root);
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 0, -10);
		BackgroundManager background = Add<BackgroundManager>("_BackgroundManager", root);
		background.backgroundCamera = camera.transform;
		background.speed = 3f;
		background.positionRoot = Obj("Positions", root).transform;
		string[] positions = { "Startup", "MainMenu", "WorldSelect", "LevelSelect", "Options" };
		for (int i = 0; i < positions.Length; i++)
			Obj(positions[i], background.positionRoot).transform.position = new Vector3(i * 20f, i == 0 ? -20f : 0f, 0);
		background.defaultLogoAnimator = Add<Animator>("Logo", root);
		background.chineseLogoAnimator = Add<Animator>("Logo_ZH", root);

		Menu3D_MainMenu main = Add<Menu3D_MainMenu>("MainMenu", root);
		main.transform.position = background.positionRoot.Find("MainMenu").position;
		main.rateAnimator = Add<Animator>("Rate", main.transform);
		main.removeAdsButton = Obj("RemoveAds", main.transform);
		main.shopButton = Obj("Shop", main.transform);
		main.googlePlusSignIn = Obj("SignIn", main.transform);
		main.googlePlusSignOut = Obj("SignOut", main.transform);

		AddMenuScreens(root, background);
		AddOptionsScreen(root, background);
		AddMainScreenCharacter(new Vector2(21f, -1f));
	}
}
