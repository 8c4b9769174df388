/*
 * Checks startup across restarts: the scenes loaded after StartGame, the music-off setting carried
 * into the next start, the shop balance and chosen language surviving a restart, and the Startup
 * scene holding until the splash screen reports finished. Each test drives the engine through
 * EngineLoop and ends by checking that no errors were logged, except the splash test.
 */
using DarkTonic.MasterAudio;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void StartupLoadsTheMenuAndRestoresMusicOff()
	{
		StartGame();
		Assert.Equal(new[] { "Startup", "UI", "Menu" }, EngineLoop.LoadedScenes);
		Assert.True(UIManager.Instance.camerasEnabled);
		Assert.Null(Object.FindObjectOfType<Startup>());
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
		Assert.False(MasterAudio.playlistsMuted);
		NoErrors();

		// Turning music off before Restart must mute playlists on the next start while the master
		// volume stays at 1.
		GameManager.Instance.gameMusic = false;
		Restart();
		StartGame();
		Assert.True(MasterAudio.playlistsMuted);
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
	}

	[Fact]
	public void BulbsAndTheChosenLanguageSurviveARestart()
	{
		StartGame();
		GameManager.Instance.shopState = Popup_Shop.ShopState.lightbulbs;
		UIManager.Instance.PopIn("Shop");
		EngineLoop.Run(1f);
		// After the restart the "solutions" balance must read 1 and the font must match the chosen
		// language.
		Click("UI/Shop/Lightbulbs/WithAd/WatchVideo");
		Click("UI/Shop/CloseShop");
		UIManager.Instance.PopIn("ChangeLanguage");
		EngineLoop.Run(1f);
		Click("UI/ChangeLanguage/Button_ZH");

		Restart();
		StartGame();
		Assert.Equal(1m, Unibiller.GetCurrencyBalance("solutions"));
		Assert.Equal(LanguageCode.ZH, Language.CurrentLanguage());
		Assert.Equal("Font_ZH", GameObject.Find("FontSwitcher").GetComponent<FontSwitcher>().referenceFontAtlas.replacement.name);
		NoErrors();
	}

	[Fact]
	public void StartupWaitsForTheSplash()
	{
		// While the splash is unfinished, only Startup may load; the finally block sets the flag
		// back to true even if an assertion fails.
		UnityEngine.Rendering.SplashScreen.isFinished = false;
		try
		{
			UnityEngine.SceneManagement.SceneManager.LoadScene("Startup");
			EngineLoop.Run(5f);
			Assert.Equal(new[] { "Startup" }, EngineLoop.LoadedScenes);
			UnityEngine.Rendering.SplashScreen.isFinished = true;
			EngineLoop.Run(6f);
			Assert.Equal(new[] { "Startup", "UI", "Menu" }, EngineLoop.LoadedScenes);
		}
		finally { UnityEngine.Rendering.SplashScreen.isFinished = true; }
	}
}
