/*
 * Drives the options screen of the started game and the settings behind it: the sound and music
 * toggles and their saved values, the credits and language popups, each language's font, labels
 * and logo, the menu and in-game playlists, the choice of SD or HD atlases from screen and device,
 * the writing of SD atlas files, and the debug menu's progress and purchase buttons. Objects are
 * found by paths under the menu background and the UI root. Restart followed by StartGame stands
 * for quitting and relaunching with the saves kept, to check what survives.
 */
using System.IO;
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	/// <summary>
	/// Path prefix for the buttons of the options menu.
	/// </summary>
	const string Options = "MenuBackground/OptionsMenu/";

	static BackgroundManager Background => GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>();
	/// <summary>
	/// GetComponentsInChildren finds active popups only, so this is the shown popup's id, or null
	/// when none is open.
	/// </summary>
	static string Popup => GameObject.Find("UI").GetComponentsInChildren<Popup>().FirstOrDefault()?.popupID;

	static void GoToOptions()
	{
		// The full path picks the options button under the main menu.
		Assert.True(Player.Click("MenuBackground/MainMenu/Button_Options"));
		EngineLoop.Run(4f);
		Assert.Equal("Options", Background.activePositionName);
	}


	[Fact]
	public void SoundAndMusicTogglesAreSavedAndRestored()
	{
		StartGame();
		GoToOptions();
		Assert.True(GameObject.Find(Options + "Button_Sound/On").activeSelf);
		// Each click toggles its setting: sound off sets the master volume to 0, music off mutes
		// the playlists.
		Click(Options + "Button_Sound");
		Click(Options + "Button_Music");
		Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
		Assert.True(MasterAudio.playlistsMuted);
		Assert.NotNull(GameObject.Find(Options + "Button_Sound/Off"));
		Assert.Null(GameObject.Find(Options + "Button_Music/On"));

		// After a relaunch both settings are loaded from the save.
		Restart();
		StartGame();
		Assert.Equal(0f, MasterAudio.MasterVolumeLevel);
		Assert.True(MasterAudio.playlistsMuted);
		GoToOptions();
		Assert.NotNull(GameObject.Find(Options + "Button_Sound/Off"));
		// Turning sound back on restores volume 1 and saves it; music stays muted.
		Click(Options + "Button_Sound");
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
		Assert.True(MasterAudio.playlistsMuted);
		Assert.True(ES2.Load<bool>("settings?tag=soundActive"));
		NoErrors();
	}

	[Fact]
	public void OptionsOpenTheirPopupsAndGoBack()
	{
		StartGame();
		GoToOptions();
		// this build hides the debug, privacy and Play Games buttons
		foreach (string hidden in new[] { "Button_Debug", "Button_Privacy", "Middle" })
			Assert.False(GameObject.Find("MenuBackground").transform.Find("OptionsMenu/" + hidden).gameObject.activeSelf);

		Click(Options + "Button_Credits");
		Assert.Equal("Credits", Popup);
		// Escape closes the popup and leaves the options where they are
		Key(KeyCode.Escape);
		Assert.Null(Popup);
		Assert.Equal("Options", Background.activePositionName);

		Click(Options + "Button_Language");
		Assert.Equal("ChangeLanguage", Popup);
		Click("UI/ChangeLanguage/Button_Close");
		Assert.Null(Popup);

		// restore does nothing here (no store), more games asks the news client
		Click(Options + "Button_Restore");
		Assert.Null(Popup);
		Click(Options + "Button_MoreGames");
		// The counter records each more-games request.
		Assert.Equal(1, NoodleNewsClient.moreGamesShown);

		Click(Options + "Button_Back", 4f);
		Assert.Equal("MainMenu", Background.activePositionName);
		GoToOptions();
		// Escape from the options goes back to the main menu as the back button does.
		Key(KeyCode.Escape);
		EngineLoop.Run(3f);
		Assert.Equal("MainMenu", Background.activePositionName);
		NoErrors();
	}

	[Fact]
	public void LanguageSwitchesFontButtonsAndLogo()
	{
		StartGame();
		// only the language's logo is shown: the default one at the start
		Transform menu = GameObject.Find("MenuBackground").transform;
		Assert.True(menu.Find("Logo").gameObject.activeSelf && !menu.Find("Logo_ZH").gameObject.activeSelf);
		FontSwitcher fonts = GameObject.Find("FontSwitcher").GetComponent<FontSwitcher>();
		// The default language uses the Latin font.
		Assert.Equal("Font_Latin", fonts.referenceFontAtlas.replacement.name);
		GoToOptions();
		Click(Options + "Button_Language");
		Popup_ChangeLanguage popup = Object.FindObjectOfType<Popup_ChangeLanguage>();
		// The first button is the current language: disabled and marked active.
		Assert.False(popup.languageButtons[0].button.isEnabled);
		Assert.True(popup.languageButtons[0].activeSprite.enabled);

		// Switching language swaps the font and moves the disabled, marked state to the new
		// button.
		Click("UI/ChangeLanguage/Button_ZH");
		Assert.Equal(LanguageCode.ZH, Language.CurrentLanguage());
		Assert.Equal("Font_ZH", fonts.referenceFontAtlas.replacement.name);
		Assert.True(popup.languageButtons[0].button.isEnabled);
		Assert.False(popup.languageButtons[1].button.isEnabled);
		Assert.True(popup.languageButtons[1].activeSprite.enabled);
		// Texts come from the new language's table.
		Assert.Equal("解锁所有世界", Language.Get("BUTTON_UNLOCKALL"));
		UILabel worldName = GameObject.Find("MenuBackground/WorldSelectScreen/WorldName").GetComponent<UILabel>();
		// The world name is written as "1.World 1" here and as "1. World 1" in English.
		Assert.Equal("1.World 1", worldName.text);
		// the current language's button is disabled: clicking it again changes nothing
		Click("UI/ChangeLanguage/Button_ZH");
		Assert.Equal("Font_ZH", fonts.referenceFontAtlas.replacement.name);
		Click("UI/ChangeLanguage/Button_Close");

		// back at the main menu the Chinese logo plays
		Click(Options + "Button_Back", 4f);
		Assert.True(menu.Find("Logo_ZH").GetComponent<Animator>().GetBool("Active"));
		Assert.True(menu.Find("Logo_ZH").gameObject.activeSelf && !menu.Find("Logo").gameObject.activeSelf);

		GoToOptions();
		Click(Options + "Button_Language");
		// Back to English restores the Latin font and the world name's format.
		Click("UI/ChangeLanguage/Button_EN");
		Assert.Equal("Font_Latin", fonts.referenceFontAtlas.replacement.name);
		Assert.Equal("1. World 1", worldName.text);
		NoErrors();
	}

	[Fact]
	public void MusicFollowsFocusAndSwitchesWithLevels()
	{
		StartGame();
		// One playlist controller for the menu, one for the levels; only the menu one plays at the
		// start.
		PlaylistController menu = GameObject.Find("PlaylistController_Menu").GetComponent<PlaylistController>();
		PlaylistController ingame = GameObject.Find("PlaylistController_Ingame").GetComponent<PlaylistController>();
		Assert.True(menu.isPlaying);
		Assert.Equal("music_menu", menu.playlistName);
		Assert.False(ingame.isPlaying);

		// Losing focus pauses the menu music and regaining it resumes it.
		Scenes.Focus(false);
		Assert.False(menu.isPlaying);
		Scenes.Focus(true);
		Assert.True(menu.isPlaying);

		// with the music off, the focus leaves the (muted) playlist alone
		GameManager.Instance.gameMusic = false;
		Scenes.Focus(false);
		Assert.True(menu.isPlaying);
		Assert.True(menu.isMuted);

		// a level fades the menu out and the in-game playlist in, and frees the main menu atlas' texture
		UIAtlas mainMenu = QualityManager.Instance.atlases[0].referenceAtlas;
		Scenes.OpenLevel("World1_Level_02");
		// At 0.3 seconds the menu playlist is fading out.
		EngineLoop.Run(0.3f);
		Assert.True(menu.isFading);
		EngineLoop.Run(4f);
		Assert.Equal("music_ingame", ingame.playlistName);
		Assert.Equal(1f, ingame.PlaylistVolume);
		Assert.Equal(0f, menu.PlaylistVolume);
		// While the level runs, the main menu atlas has no texture loaded.
		Assert.Null(mainMenu.spriteMaterial.mainTexture);
		Click("Ingame_Pause");
		// Back in the menus the volumes swap again and the SD texture is loaded anew.
		Click("Pause_LevelSelect", 4f);
		Assert.Equal(1f, menu.PlaylistVolume);
		Assert.Equal(0f, ingame.PlaylistVolume);
		Assert.Equal("MainMenu_SD", mainMenu.spriteMaterial.mainTexture.name);
		NoErrors();
	}

	[Fact]
	public void QualityPicksAtlasesFromScreenAndDevice()
	{
		StartGame();
		QualityManager quality = QualityManager.Instance;
		// The default test screen is Low, so every atlas uses the SD files.
		Assert.Equal(QualityManager.ResolutionType.Low, quality.currentResolution);
		Assert.Equal("_SD", quality.quality);
		UIAtlas mainMenu = quality.atlases[0].referenceAtlas;
		Assert.Equal("MainMenu_SD", mainMenu.replacement.name);
		Assert.Equal("MainMenu_SD", mainMenu.spriteMaterial.mainTexture.name);
		// The SD shared atlas draws at pixel size 2.
		Assert.Equal(2f, quality.atlases[1].referenceAtlas.pixelSize);

		Restart();
		// A 2560 by 1440 screen picks the HD atlases.
		Screen.width = 2560;
		Screen.height = 1440;
		StartGame();
		Assert.Equal("_HD", QualityManager.Instance.quality);
		Assert.Equal("Shared_HD", QualityManager.Instance.atlases[1].referenceAtlas.replacement.name);

		// a device with small textures gets SD on any screen
		Restart();
		// A 2048 texture limit forces SD backgrounds; the finally block puts the limit back to
		// 4096 for the later tests.
		SystemInfo.maxTextureSize = 2048;
		try
		{
			Screen.width = 2560;
			Screen.height = 1440;
			StartGame();
			Assert.Equal("_SD", QualityManager.Instance.backgroundQuality);
		}
		finally { SystemInfo.maxTextureSize = 4096; }
		NoErrors();
	}

	[Fact]
	public void SetupLowresDataHalvesTheHDAtlases()
	{
		StartGame();
		string dataPath = Application.dataPath;
		// The SD files are written under the data path, so it points at the temp folder while this
		// runs and is restored after.
		Application.dataPath = saveFolder;
		try { QualityManager.Instance.SetupLowAtlasData(); }
		finally { Application.dataPath = dataPath; }
		UIAtlas hd = Resources.Load<UIAtlas>("Atlas/Shared_HD"), sd = Resources.Load<UIAtlas>("Atlas/Shared_SD");
		// The SD image written to disk is read back to check its size.
		byte[] png = File.ReadAllBytes(Path.Combine(saveFolder, "Resources/Atlas/Shared_SD.png"));
		var image = new Texture2D(1, 1);
		Assert.True(image.LoadImage(png));
		// The 8 pixel wide HD texture becomes 4 wide.
		Assert.Equal(4, image.width);
		Assert.Equal(8, hd.texture.width);
		UISpriteData sprite = sd.spriteList.Single();
		// 7 pixels wide at HD: half is rounded up
		Assert.Equal(new[] { 4, 4, 1, 1, 1, 1 }, new[] { sprite.width, sprite.height, sprite.x, sprite.borderLeft, sprite.paddingTop, sprite.y });
		// The SD atlas draws at pixel size 2.
		Assert.Equal(2f, sd.pixelSize);
		// Each atlas gets its SD file, not only the shared one.
		Assert.True(File.Exists(Path.Combine(saveFolder, "Resources/Atlas/MainMenu_SD.png")));
	}

	[Fact]
	public void DebugMenuChangesProgressAndPurchases()
	{
		StartGame();
		// The debug button is hidden in this build, so the menu is popped in directly.
		UIManager.Instance.PopIn("DebugMenu");
		EngineLoop.Run(1f);
		UILabel title = GameObject.Find("UI/DebugMenu/Title").GetComponent<UILabel>();
		Assert.Equal("Debug Menu.", title.text);

		Click("UI/DebugMenu/Button_Premium");
		// The premium button saves the purchase under the key the game loads.
		Assert.True(ES2.Load<bool>("purchases?tag=premiumPurchased"));
		Click("UI/DebugMenu/Button_UnlockAll");
		Assert.All(GameManager.Instance.worlds.SelectMany(w => w.levels), l => Assert.True(l.unlocked));
		Assert.Equal("Levels Unlocked.", title.text);
		Click("UI/DebugMenu/Button_AddSolutions");
		// Add solutions puts 10 on the solutions balance.
		Assert.Equal(10m, Unibiller.GetCurrencyBalance("solutions"));
		Click("UI/DebugMenu/Button_UnlockHats");
		Assert.Equal("All Hats Unlocked.", title.text);
		Click("UI/DebugMenu/Button_TestSuite");
		// The counter records each opening of the ad test suite.
		Assert.Equal(1, Heyzap.HeyzapAds.mediationTestSuiteShown);

		Click("UI/DebugMenu/Button_ClearProgress");
		// Clearing progress zeroes the balance, drops premium and deletes the saved level keys.
		Assert.Equal(0m, Unibiller.GetCurrencyBalance("solutions"));
		Assert.False(GameManager.Instance.premiumPurchased);
		Assert.False(ES2.Exists("world1_0"));
		Restart();
		// After a relaunch the second world's first level is locked again.
		StartGame();
		Assert.False(GameManager.Instance.worlds[1].levels[0].unlocked);
		NoErrors();
	}
}
