// The services' and settings' part of the scenes: the popups for language, credits, connection, debug,
// rating, quitting and the timed lock; the font switcher; the atlases the quality manager swaps (registered
// as Resources assets); the achievements, leaderboards, banner and push messages of the managers; and the
// Options screen of the menu.
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>The atlases the quality manager swaps, each with an HD and an SD version under Resources/Atlas.</summary>
	public static readonly string[] AtlasNames = { "MainMenu", "Shared" };

	/// <summary>
	/// Fills the "UI" root with the service and settings popups and managers. BuildUI calls it
	/// after the play, menu and shop hooks and after it has made the QualityManager,
	/// GameServiceManager and PushManager, which this method looks up. Its order also matters: the
	/// popups come first, then the font and quality atlases, then the game services.
	/// </summary>
	static partial void AddServicePopups(Transform ui)
	{
		AddLanguagePopup(ui);

		Popup_Credits credits = AddPopup<Popup_Credits>("Credits", ui);
		// Each Button call adds an NGUI UIButton whose onClick calls the named method on the
		// popup, so Player.Click on "Button_Close" reaches OnClickClose through the button.
		Button(Obj("Button_Close", credits.transform), credits, "OnClickClose");
		// the credits' logo completes the credits achievement when it is tapped
		Obj("Logo", credits.transform).AddComponent<CompleteAchievementOnClick>().achievementID = "ACHIEVEMENT_CREDITS";

		Popup_CheckConnection connection = AddPopup<Popup_CheckConnection>("CheckConnection", ui);
		Button(Obj("Button_Close", connection.transform), connection, "OnClickClose");

		Popup_DebugMenu debug = AddPopup<Popup_DebugMenu>("DebugMenu", ui);
		debug.titleLabel = Add<UILabel>("Title", debug.transform);
		// Each row pairs a child object's name with the Popup_DebugMenu method its button calls;
		// GetLength(0) below counts the rows, here eight.
		string[,] debugButtons =
		{
			{ "Button_Premium", "OnClickBuyPremium" }, { "Button_UnlockAll", "OnClickUnlockAllLevels" },
			{ "Button_UnlockHats", "OnClickUnlockAllHats" }, { "Button_AddSolutions", "OnClickAddSolutions" },
			{ "Button_ClearProgress", "OnClickDeleteProgress" }, { "Button_TestSuite", "OnClickShowDebugMessage" },
			{ "Button_Rate", "OnClickShowRatePopup" }, { "Button_Close", "OnClickClose" },
		};
		for (int i = 0; i < debugButtons.GetLength(0); i++) Button(Obj(debugButtons[i, 0], debug.transform), debug, debugButtons[i, 1]);

		Popup_RateMyGame rate = AddPopup<Popup_RateMyGame>("RateMyGame", ui);
		Button(Obj("Button_Later", rate.transform), rate, "OnClickLater");
		Button(Obj("Button_NoThanks", rate.transform), rate, "OnClickNoThanks");
		Button(Obj("Button_Rate", rate.transform), rate, "OnClickRateNow");

		Popup_ReallyQuit quit = AddPopup<Popup_ReallyQuit>("ReallyQuit", ui);
		Button(Obj("Button_Stay", quit.transform), quit, "ClickedStay");
		Button(Obj("Button_Leave", quit.transform), quit, "ClickedLeave");

		AddGetPremiumPopup(ui);

		// the font atlas the labels draw from, pointed at the font of the current language
		FontSwitcher fonts = Add<FontSwitcher>("FontSwitcher", ui);
		// Each font atlas is a separate prefab object holding only a UIAtlas. The switcher gets
		// the reference atlas the labels use, a Latin default and the one for Chinese.
		fonts.referenceFontAtlas = EngineLoop.CreatePrefab("Font", go => go.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
		fonts.defaultFontAtlas = EngineLoop.CreatePrefab("Font_Latin", go => go.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
		fonts.languageFontAtlas = EngineLoop.CreatePrefab("Font_ZH", go => go.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();

		// the reference atlases the widgets use, and their HD and SD versions as Resources assets
		QualityManager quality = GameObject.Find("QualityManager").GetComponent<QualityManager>();
		foreach (string name in AtlasNames)
		{
			// For "MainMenu" this adds a reference atlas named "MainMenu" to the quality manager.
			// It also registers "Atlas/MainMenu_HD" (8 by 8 texture, pixel size 1) and
			// "Atlas/MainMenu_SD" (4 by 4, pixel size 2) as the Resources assets the manager can
			// swap in.
			UIAtlas reference = EngineLoop.CreatePrefab(name, go => go.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
			quality.atlases.Add(new QualityManager.AtlasSetting { name = name, referenceAtlas = reference });
			EngineLoop.RegisterAsset("Atlas/" + name + "_HD", Atlas(name + "_HD", 8, 1f));
			EngineLoop.RegisterAsset("Atlas/" + name + "_SD", Atlas(name + "_SD", 4, 2f));
		}

		AddGameServices(ui);

		// PushManager sits under ui, so ui.Find reaches it. The one static message uses the keys
		// as title and action and is set three days ahead.
		Prime31.PushManager push = ui.Find("PushManager").GetComponent<Prime31.PushManager>();
		push.staticPushMessages.Add(new Prime31.PushManager.PushMessage { title = "PUSH_COMEBACK", actionTitle = "PUSH_PLAYNOW", daysFromNow = 3 });
	}

	// An atlas of the given texture size with one sprite filling it (an SD atlas is half the HD one).
	static UIAtlas Atlas(string name, int size, float pixelSize)
	{
		// Builds a square checkerboard texture on an unlit material, with a single sprite "Button"
		// inside it.
		UIAtlas atlas = EngineLoop.CreatePrefab(name, go => go.AddComponent<UIAtlas>()).GetComponent<UIAtlas>();
		var texture = new Texture2D(size, size) { name = name };
		var pixels = new Color[size * size];
		// i / size is the row and i % size the column; a cell is white when their sum is even.
		// With size 4, i = 5 is row 1, column 1, so it is white, and i = 1 is black.
		for (int i = 0; i < pixels.Length; i++) pixels[i] = (i / size + i % size) % 2 == 0 ? Color.white : Color.black;
		texture.SetPixels(pixels);
		atlas.spriteMaterial = new Material(Shader.Find("Unlit/Transparent Colored")) { mainTexture = texture, name = name };
		// The sprite starts one pixel in and is size - 1 wide and high: 7 by 7 on the HD atlas, 3
		// by 3 on the SD one.
		atlas.spriteList.Add(new UISpriteData { name = "Button", x = 1, y = 1, width = size - 1, height = size - 1, borderLeft = 1, paddingTop = 1 });
		atlas.pixelSize = pixelSize;
		return atlas;
	}

	static void AddLanguagePopup(Transform ui)
	{
		// Makes one button each for EN and ZH. Each button has a LanguageButton component and an
		// entry in the popup's languageButtons list with an "Active" sprite.
		Popup_ChangeLanguage language = AddPopup<Popup_ChangeLanguage>("ChangeLanguage", ui);
		Button(Obj("Button_Close", language.transform), language, "OnClickClose");
		foreach (string code in new[] { "EN", "ZH" })
		{
			GameObject go = Obj("Button_" + code, language.transform);
			UIButton button = Button(go, language, "ClickLanguage");
			// Sets the value of the click delegate's first parameter to the code, so a click
			// passes "EN" or "ZH" to ClickLanguage.
			button.onClick[0].parameters[0].value = code;
			go.AddComponent<LanguageButton>().languageCode = code;
			language.languageButtons.Add(new Popup_ChangeLanguage.LanguageButton
			{
				languageCode = code, button = button, activeSprite = Add<UISprite>("Active", go.transform),
			});
		}
	}

	static void AddGetPremiumPopup(Transform ui)
	{
		Popup_GetPremium premium = AddPopup<Popup_GetPremium>("GetPremium", ui);
		Transform t = premium.transform;
		premium.title = Add<UILabel>("Title", t);
		premium.timeLabel = Add<UILabel>("Time", t);
		premium.lockFill = Add<UISprite>("LockFill", t);
		premium.lockFill.type = UISprite.Type.Filled;
		premium.waitingAnimator = Add<Animator>("Lock", t);
		// The video button carries the collider, the button, its sprite and the animator that the
		// popup's fields point to. Its two labels are child objects.
		GameObject video = Obj("Button_Video", t);
		premium.videoButton = video.AddComponent<BoxCollider>();
		Button(video, premium, "OnClickWatchVideo");
		premium.videoButtonSprite = video.AddComponent<UISprite>();
		premium.videoButtonTitleLabel = Add<UILabel>("Title", video.transform);
		premium.videoButtonLabel = Add<UILabel>("Label", video.transform);
		premium.showAdAnimator = video.AddComponent<Animator>();
		premium.noVideosAvailableLabel = Add<UILabel>("NoVideos", t);
		GameObject buy = Obj("Button_Premium", t);
		Button(buy, premium, "OnClickBuy");
		premium.premiumButtonLabel = Add<UILabel>("Price", buy.transform);
		Button(Obj("Button_PlayNow", t), premium, "OnClickPlayNow");
		Button(Obj("Button_Close", t), premium, "OnClickClose");
		// The search includes inactive children. It finds an end screen only if an earlier hook
		// put one under ui; otherwise the field stays null.
		premium.endScreen = ui.GetComponentInChildren<Menu_EndScreen>(true);
	}

	static void AddGameServices(Transform ui)
	{
		GameServiceManager services = ui.Find("GameServiceManager").GetComponent<GameServiceManager>();
		services.achievements.AddRange(new[]
		{
			new GameServiceManager.Achievement { ID = "ACHIEVEMENT_CREDITS", playServicesId = "gps_credits" },
			new GameServiceManager.Achievement { ID = "ACHIEVEMENT_STARS", playServicesId = "gps_stars", requiresStars = true, starsNeeded = 6 },
			new GameServiceManager.Achievement { ID = "ACHIEVEMENT_MEDAL", playServicesId = "gps_medal", requiresMedals = true, medalsNeeded = 1 },
			new GameServiceManager.Achievement { ID = "ACHIEVEMENT_SOLUTION", playServicesId = "gps_solution" },
		});
		// Adds one leaderboard per world, with spaces removed and the name in lower case: "World
		// 1" becomes "gps_world1" and "Social" becomes "gps_social". These come from the worlds
		// BuildUI set. RegisterUpdatedWorlds applies its change only after BuildUI returns, so
		// that change is not reflected in this list.
		foreach (GameManager.World world in ui.Find("GameManager").GetComponent<GameManager>().worlds)
			services.playServicesLeaderboards.Add(new GameServiceManager.Leaderboard { ID = "gps_" + world.worldName.Replace(" ", "").ToLower() });

		// the banner slides in while "Activate" is on; its clip calls AchievementDisplayed when it has been shown
		Transform banner = Obj("AchievementBanner", ui).transform;
		GameServiceManager.AchievementBanner b = services.achievementBanner;
		b.animator = banner.gameObject.AddComponent<Animator>();
		b.title = Add<UILabel>("Title", banner);
		b.description = Add<UILabel>("Description", banner);
		b.achievementIcons = Obj("AchievementIcons", banner);
		b.bonusLevelIcons = Obj("BonusLevelIcons", banner);
		AchievementShown shown = banner.gameObject.AddComponent<AchievementShown>();
		ClipEvents.For(b.animator).On("Activate", true, 3f, shown.AchievementDisplayed);
	}

	/// <summary>The app losing (false) or regaining (true) the focus: Unity tells every object, then pauses or resumes it.</summary>
	public static void Focus(bool focus)
	{
		// Messages only root objects, because BroadcastMessage already reaches each descendant;
		// each object therefore gets each message once. All objects get the focus message before
		// any gets the pause message. For the pause command, OnApplicationFocus(false) goes out
		// first, then OnApplicationPause(true).
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
			if (t.parent == null) t.gameObject.BroadcastMessage("OnApplicationFocus", focus, SendMessageOptions.DontRequireReceiver);
		foreach (Transform t in Object.FindObjectsOfType<Transform>())
			if (t.parent == null) t.gameObject.BroadcastMessage("OnApplicationPause", !focus, SendMessageOptions.DontRequireReceiver);
	}

	static partial void AddOptionsScreen(Transform menuBackground, BackgroundManager backgroundManager)
	{
		// Puts the screen at the "Options" position that BuildMenu made under positionRoot, the
		// fifth one at x = 80. BuildMenu calls this after AddMenuScreens.
		Transform position = backgroundManager.positionRoot.Find("Options");
		Menu3D_Options options = Add<Menu3D_Options>("OptionsMenu", menuBackground);
		Transform t = options.transform;
		t.position = position.position;

		// The sound and music buttons each hold an "On" and an "Off" child, which are handed to
		// the options screen's fields.
		GameObject sound = Button(Obj("Button_Sound", t), options, "OnClickSoundToggle").gameObject;
		options.soundOn = Obj("On", sound.transform);
		options.soundOff = Obj("Off", sound.transform);
		GameObject music = Button(Obj("Button_Music", t), options, "OnClickMusicToggle").gameObject;
		options.musicOn = Obj("On", music.transform);
		options.musicOff = Obj("Off", music.transform);
		options.debugButton = Button(Obj("Button_Debug", t), options, "OnClickDebugSettings").gameObject;
		options.privacyButton = Button(Obj("Button_Privacy", t), options, "OnClickPrivacy").gameObject;
		var buttons = new Dictionary<string, string>
		{
			{ "Button_Language", "OnClickChangeLanguage" }, { "Button_Credits", "OnClickCredits" },
			{ "Button_Restore", "OnClickRestorePurchases" }, { "Button_MoreGames", "OnClickMoreGames" },
			{ "Button_Back", "OnClickBack" },
		};
		foreach (var pair in buttons) Button(Obj(pair.Key, t), options, pair.Value);

		// the Play Games row: its icon, leaderboards and achievements
		Transform middle = Obj("Middle", t).transform;
		Obj("Icon_GPGS", middle);
		Button(Obj("Button_Leaderboards", middle), options, "OnClickLeaderboards");
		Button(Obj("Button_Achievements", middle), options, "OnClickAchievements");
	}
}
