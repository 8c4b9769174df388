// Shared by the tests: a fresh player loop and an empty save folder for each test, the host's scene
// builders registered, and the game started as the player starts it.
using System;
using System.IO;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Directory.CreateDirectory(saveFolder);
		Application.persistentDataPath = saveFolder;
		Restart();
	}

	/// <summary>Forgets every object and static state of the engine, as quitting the app does; the saves stay.</summary>
	protected static void Restart()
	{
		EngineLoop.Reset();
		Scenes.Register();
	}

	/// <summary>Launches the game and runs it until the main menu is shown; the player closes the popup of the
	/// season's hat that the host's season (on now) unlocks at the first start.</summary>
	protected static void StartGame()
	{
		SceneManager.LoadScene("Startup");
		EngineLoop.Run(6f);
		Assert.Equal("MainMenu", GameObject.Find("_BackgroundManager").GetComponent<BackgroundManager>().activePositionName);
		if (GameObject.Find("CloseUnlocked")) Click("CloseUnlocked");
	}

	protected static void NoErrors() => Assert.Empty(EngineLoop.Errors);

	/// <summary>The player clicks the named object (it must take the click), then the game runs on.</summary>
	protected static void Click(string name, float wait = 1f)
	{
		Assert.True(Player.Click(name), "clicked " + name);
		EngineLoop.Run(wait);
	}

	protected static void Key(KeyCode key, float wait = 1f)
	{
		Input.PressKey(key);
		EngineLoop.Step();
		Input.ReleaseKey(key);
		EngineLoop.Run(wait);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		Directory.Delete(saveFolder, true);
	}
}
