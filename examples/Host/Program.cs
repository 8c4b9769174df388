// The start: does Unity's part for the game's scripts. It loads the first scene, runs frames, and takes
// typed lines as the player's input; it prints what happens (scenes, menus, popups, state changes), and
// on `show <object>` what that object shows. An argument such as 2560x1440 is the phone's screen size.
using System;
using System.Linq;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string[] size = args.Length > 0 ? args[0].Split('x') : null;
		if (size != null && size.Length == 2 && int.TryParse(size[0], out int width) && int.TryParse(size[1], out int height))
		{
			Screen.width = width;
			Screen.height = height;
		}
		Application.logMessageReceived += (message, stack, type) =>
		{
			Console.WriteLine("[" + type + "] " + message + (type == LogType.Exception ? "\n" + stack : ""));
		};
		Scenes.Launch();
		var watch = new Watcher();
		Console.WriteLine("Commands: <frames> | wait <seconds> | tap <x> <y> | drag <x1> <y1> <x2> <y2> [frames] | hold <x1> <y1> <x2> <y2> [frames] | release | click <object> | key <KeyCode> | show <object> | pause | resume | quit");
		Run(watch, 240);
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				if (w[0] == "quit") break;
				if (int.TryParse(w[0], out int frames)) Run(watch, frames);
				else if (w[0] == "wait") Run(watch, (int)(float.Parse(w[1]) * 60));
				else if (w[0] == "key")
				{
					Input.PressKey(Enum.Parse<KeyCode>(w[1], true));
					Run(watch, 1);
					Input.ReleaseKey(Enum.Parse<KeyCode>(w[1], true));
					Run(watch, 30);
				}
				else if (w[0] == "show") foreach (string shown in Watcher.Show(string.Join(" ", w.Skip(1)))) Console.WriteLine(shown);
				else if (w[0] == "pause") Scenes.Focus(false);
				else if (w[0] == "resume") { Scenes.Focus(true); Run(watch, 30); }
				else if (w[0] == "click") { Player.Click(string.Join(" ", w.Skip(1))); Run(watch, 30); }
				else if (w[0] == "tap") { Player.Tap(Point(w, 1)); Run(watch, 30); }
				else if (w[0] == "drag")
				{
					Player.Drag(Point(w, 1), Point(w, 3), w.Length > 5 ? int.Parse(w[5]) : 30);
					Run(watch, 30);
				}
				else if (w[0] == "hold")
				{
					Player.Hold(Point(w, 1), Point(w, 3), w.Length > 5 ? int.Parse(w[5]) : 30);
					Run(watch, 1);
				}
				else if (w[0] == "release") { Player.Release(); Run(watch, 30); }
				else Console.WriteLine("unknown command: " + w[0]);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine("bad input: " + e.Message);
			}
		}
	}

	// the world point typed at words i and i + 1
	static Vector2 Point(string[] w, int i) => new Vector2(float.Parse(w[i]), float.Parse(w[i + 1]));

	static void Run(Watcher watch, int frames)
	{
		for (int i = 0; i < frames; i++)
		{
			EngineLoop.Step();
			foreach (string change in watch.Changes()) Console.WriteLine(change);
		}
	}
}
