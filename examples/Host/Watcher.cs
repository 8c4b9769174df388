// What the host prints: scenes loaded, the menu and popup the UI manager shows, where the menu camera
// stands, the gameplay state, and what the game opened (URLs, analytics events).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class Watcher
{
	readonly Dictionary<string, string> last = new Dictionary<string, string>();
	int scenes;

	public IEnumerable<string> Changes()
	{
		for (; scenes < EngineLoop.LoadedScenes.Count; scenes++) yield return "scene loaded: " + EngineLoop.LoadedScenes[scenes];
		UIManager ui = UIManager.Instance;
		if (ui)
		{
			foreach (string change in Check("menu", Field(ui, "activeMenu", "menuID"))) yield return change;
			foreach (string change in Check("popup", Field(ui, "activePopup", "popupID"))) yield return change;
			foreach (string change in Check("UI", ui.camerasEnabled ? "unblocked" : "blocked")) yield return change;
		}
		GameObject background = GameObject.Find("_BackgroundManager");
		if (background) foreach (string change in Check("menu camera at", background.GetComponent<BackgroundManager>().activePositionName)) yield return change;
		GameObject gameplay = GameObject.Find("_GameplayManager");
		if (gameplay) foreach (string change in Check("gameplay", gameplay.GetComponent<GameplayManager>().GetState().ToString())) yield return change;
	}

	IEnumerable<string> Check(string what, string now)
	{
		if (string.IsNullOrEmpty(now)) now = "none";
		if (last.TryGetValue(what, out string before) && before == now) yield break;
		last[what] = now;
		yield return what + ": " + now;
	}

	static string Field(object o, string field, string member)
	{
		object value = o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		return value?.GetType().GetField(member).GetValue(value) as string;
	}
}
