// The host's player: taps, drags, a held finger and NGUI clicks as the device and NGUI's event camera would
// deliver them; a click reaches only what the player sees on top: the open popup, and the menu screen the menu camera shows.
using System.Linq;
using UnityEngine;

public static class Player
{
	static Vector2 held;

	/// <summary>NGUI's press and click on the named object; nothing when every UI camera is blocked, when a popup
	/// is open and the object is not on it, or when the object is on a menu screen the menu camera does not show.</summary>
	public static bool Click(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null) { Debug.LogWarning("click: no active object " + name); return false; }
		if (!Object.FindObjectsOfType<UICamera>().Any(c => c.enabled)) { Debug.LogWarning("click: the UI is blocked"); return false; }
		GameObject popup = OpenPopup(TransactionManager.Instance) ?? OpenPopup(UIManager.Instance);
		if (popup != null && !target.transform.IsChildOf(popup.transform)) { Debug.LogWarning("click: " + name + " is behind the open popup " + popup.name); return false; }
		Transform screen = target.transform;
		while (screen.parent != null && screen.parent.parent != null) screen = screen.parent;
		GameObject menuCamera = GameObject.Find("MenuBackground/BackgroundCamera");
		if (screen.parent != null && screen.parent.name == "MenuBackground" && menuCamera != null)
		{
			Vector3 view = menuCamera.GetComponent<Camera>().WorldToViewportPoint(screen.position);
			if (view.x < 0 || view.x > 1 || view.y < 0 || view.y > 1) { Debug.LogWarning("click: " + name + " is on " + screen.name + ", which the menu camera is not showing"); return false; }
		}
		target.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		target.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		return true;
	}

	/// <summary>Puts the finger (and the mouse) at a world point seen by the main camera.</summary>
	public static void Touch(Vector2 world, TouchPhase phase)
	{
		Vector3 screen = Camera.main != null ? Camera.main.WorldToScreenPoint(world) : (Vector3)world;
		Input.mousePosition = new Vector3(screen.x, screen.y, 0);
		Input.SetMouseButton(0, phase != TouchPhase.Ended);
		Input.touches = phase == TouchPhase.Ended ? new Touch[0] : new[] { new Touch { fingerId = 0, position = screen, phase = phase } };
	}

	// the root of the popup the manager shows (UIManager's and TransactionManager's keep it in "activePopup")
	static GameObject OpenPopup(MonoBehaviour manager) => manager == null ? null : Watcher.Field<GameObject>(manager, "activePopup", "root");

	public static void Tap(Vector2 world, float hold = 0.05f)
	{
		Touch(world, TouchPhase.Began);
		EngineLoop.Run(hold);
		Touch(world, TouchPhase.Ended);
		EngineLoop.Step();
	}

	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Hold(from, to, frames);
		Release();
	}

	/// <summary>Puts the finger down, moves it and keeps it held where it stops, until Release.</summary>
	public static void Hold(Vector2 from, Vector2 to, int frames)
	{
		Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= frames; i++)
		{
			Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			EngineLoop.Step();
		}
		held = to;
	}

	/// <summary>Lifts the finger where it is held.</summary>
	public static void Release()
	{
		Touch(held, TouchPhase.Ended);
		EngineLoop.Step();
	}
}
