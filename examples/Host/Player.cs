// The host's player: taps, drags and NGUI clicks as the device and NGUI's event camera would deliver them.
using System.Linq;
using UnityEngine;

public static class Player
{
	/// <summary>NGUI's press and click on the named object; nothing when every UI camera is blocked.</summary>
	public static bool Click(string name)
	{
		GameObject target = GameObject.Find(name);
		if (target == null) { Debug.LogWarning("click: no active object " + name); return false; }
		if (!Object.FindObjectsOfType<UICamera>().Any(c => c.enabled)) { Debug.LogWarning("click: the UI is blocked"); return false; }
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

	public static void Tap(Vector2 world, float hold = 0.05f)
	{
		Touch(world, TouchPhase.Began);
		EngineLoop.Run(hold);
		Touch(world, TouchPhase.Ended);
		EngineLoop.Step();
	}

	public static void Drag(Vector2 from, Vector2 to, int frames)
	{
		Touch(from, TouchPhase.Began);
		EngineLoop.Step();
		for (int i = 1; i <= frames; i++)
		{
			Touch(Vector2.Lerp(from, to, i / (float)frames), TouchPhase.Moved);
			EngineLoop.Step();
		}
		Touch(to, TouchPhase.Ended);
		EngineLoop.Step();
	}
}
