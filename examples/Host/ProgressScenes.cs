// The progress tests' part of the host: the "UI" scene as a later version of the game builds it, with the
// game's worlds changed in the scene before the GameManager starts (as an update that adds a world would).
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
	/// <summary>Registers the "UI" scene with its GameManager's worlds changed by the given action.</summary>
	public static void RegisterUpdatedWorlds(Action<List<GameManager.World>> change)
	{
		EngineLoop.RegisterScene("UI", () =>
		{
			BuildUI();
			change(GameObject.Find("GameManager").GetComponent<GameManager>().worlds);
		});
	}
}
