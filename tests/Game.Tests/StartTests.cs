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

		GameManager.Instance.gameMusic = false;
		Restart();
		StartGame();
		Assert.True(MasterAudio.playlistsMuted);
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel);
	}

	[Fact]
	public void StartupWaitsForTheSplash()
	{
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
