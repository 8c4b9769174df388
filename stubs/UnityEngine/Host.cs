// Stand-in for Unity's Time, Input, Screen, Application, Debug, Random, SystemInfo and SplashScreen:
// the host sets their state; the scripts read it.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad => time;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static int frameCount => EngineLoop.frameCount;

		/// <summary>
		/// Any step length is taken whole, unlike Unity, which clamps deltaTime to
		/// Time.maximumDeltaTime. realtimeSinceStartup counts stepped seconds, not wall-clock time.
		/// </summary>
		internal static void Advance(float seconds)
		{
			unscaledDeltaTime = seconds;
			deltaTime = seconds * timeScale;
			time += deltaTime;
			unscaledTime += seconds;
			realtimeSinceStartup += seconds;
		}
		internal static void SetDelta(float d) => deltaTime = d;
		internal static void Reset()
		{
			time = deltaTime = unscaledDeltaTime = unscaledTime = realtimeSinceStartup = 0;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}
	public enum KeyCode { None, Escape, Space, Return, Backspace, Tab, LeftArrow, RightArrow, UpArrow, DownArrow,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Mouse0, Mouse1 }

	/// <summary>Input as the host sets it: what is held, and what went down or up in this frame.</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly bool[] mouseHeld = new bool[3], mouseDown = new bool[3], mouseUp = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static int touchCount => touches.Length;
		public static bool multiTouchEnabled { get; set; } = true;
		public static Touch GetTouch(int index) => touches[index];
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		/// <summary>
		/// Mouse buttons live in separate arrays, so GetKey(KeyCode.Mouse0) stays false while
		/// SetMouseButton(0, true) holds the button, unlike Unity, where the mouse key codes follow
		/// the buttons.
		/// </summary>
		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetMouseButton(int b) => mouseHeld[b];
		public static bool GetMouseButtonDown(int b) => mouseDown[b];
		public static bool GetMouseButtonUp(int b) => mouseUp[b];
		/// <summary>
		/// An axis that was never set gives 0 here, while Unity throws for an axis missing from its
		/// input settings. The set value comes back with no smoothing.
		/// </summary>
		public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;

		// ---- set by the host (not Unity API) ----
		public static void PressKey(KeyCode key) { held.Add(key); down.Add(key); }
		public static void ReleaseKey(KeyCode key) { held.Remove(key); up.Add(key); }
		public static void SetMouseButton(int button, bool pressed)
		{
			if (pressed && !mouseHeld[button]) mouseDown[button] = true;
			if (!pressed && mouseHeld[button]) mouseUp[button] = true;
			mouseHeld[button] = pressed;
		}
		public static void SetAxis(string name, float value) => axes[name] = value;

		internal static void EndFrame()
		{
			down.Clear(); up.Clear();
			for (int i = 0; i < 3; i++) mouseDown[i] = mouseUp[i] = false;
		}
		internal static void Reset()
		{
			EndFrame(); held.Clear(); axes.Clear();
			for (int i = 0; i < 3; i++) mouseHeld[i] = false;
			mousePosition = Vector3.zero;
			touches = new Touch[0];
		}
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
		public static float dpi { get; set; } = 320;
		public static bool fullScreen { get; set; } = true;
		public static int sleepTimeout { get; set; }
		internal static void Reset() { width = 1280; height = 720; dpi = 320; }
	}

	public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

	public enum RuntimePlatform { WindowsEditor, OSXEditor, LinuxEditor, Android, IPhonePlayer, WindowsPlayer, OSXPlayer, LinuxPlayer }
	public enum SystemLanguage { English, German, French, Spanish, Italian, Portuguese, Russian, Japanese, Korean, Chinese, ChineseSimplified, ChineseTraditional, Dutch, Swedish, Norwegian, Danish, Finnish, Polish, Turkish, Unknown }
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Application
	{
		public static bool isPlaying { get; set; } = true;
		public static bool isEditor { get; set; }
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
		public static string dataPath { get; set; } = AppContext.BaseDirectory;
		public static string persistentDataPath { get; set; } = DefaultDataPath();
		public static string version { get; set; } = "1.0";
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static int targetFrameRate { get; set; } = -1;
		public static bool runInBackground { get; set; }
		public static bool isQuitting { get; private set; }
		/// <summary>Not Unity API: every URL the game asked to open, for the host to show.</summary>
		public static readonly List<string> openedUrls = new List<string>();

		public static event Action<string, string, LogType> logMessageReceived;

		public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); }
		/// <summary>
		/// Only flags and logs, so the loop keeps stepping, whereas a Unity player exits.
		/// </summary>
		public static void Quit() { isQuitting = true; Debug.Log("Application.Quit"); }

		internal static void Log(string message, string stack, LogType type) => logMessageReceived?.Invoke(message, stack, type);

		// the same folder on every start, as on a phone (made by the first save); tests set their own
		static string DefaultDataPath() => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-data");
		internal static void Reset()
		{
			isPlaying = true; isQuitting = false; platform = RuntimePlatform.Android; openedUrls.Clear();
			systemLanguage = SystemLanguage.English;
		}
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) => Application.Log(message?.ToString() ?? "Null", "", LogType.Log);
		public static void Log(object message, Object context) => Log(message);
		public static void LogWarning(object message) => Application.Log(message?.ToString(), "", LogType.Warning);
		public static void LogWarning(object message, Object context) => LogWarning(message);
		public static void LogError(object message)
		{
			EngineLoop.Errors.Add(message?.ToString());
			Application.Log(message?.ToString(), "", LogType.Error);
		}
		public static void LogError(object message, Object context) => LogError(message);
		public static void LogException(Exception e)
		{
			EngineLoop.Errors.Add(e.ToString());
			Application.Log(e.Message, e.StackTrace, LogType.Exception);
		}
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	public static class Random
	{
		/// <summary>
		/// Fixed seed 1 gives the same sequence on every run, unlike Unity, which seeds its
		/// generator differently at each start.
		/// </summary>
		static readonly System.Random rng = new System.Random(1);
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		public static float value => (float)rng.NextDouble();
		public static Vector2 insideUnitCircle { get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
	}

	public static class SystemInfo
	{
		public static int supportsStencil { get; set; } = 1;
		public static int maxTextureSize { get; set; } = 4096;
		public static int systemMemorySize { get; set; } = 2048;
		public static string deviceUniqueIdentifier { get; set; } = "host-device";
		public static string deviceModel { get; set; } = "Host";
	}
}

namespace UnityEngine.Rendering
{
	public static class SplashScreen
	{
		/// <summary>Set by the host when the engine's splash has played.</summary>
		public static bool isFinished { get; set; } = true;
	}
}

namespace UnityEngine.Analytics
{
	public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }
	public static class Analytics
	{
		// no analytics service here: the event goes nowhere
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) => AnalyticsResult.Ok;
	}
}
