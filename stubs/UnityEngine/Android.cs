// Stand-in for Unity's AndroidJavaClass/AndroidJavaObject and the game's Android activity behind them
// (ads and payment are not rebuilt). The activity records and logs each call; "loadRewardVideoAd" answers
// OnShowAdSuccess(adId) on the callback object on the next frame, as the activity would once the video
// is watched; "getSucPayIds" answers no paid ids; "exitGame" quits.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		/// <summary>Not Unity API: the object the activity sends its answers to, by name.</summary>
		public static string callbackObject = "AdManager";
		/// <summary>Not Unity API: every call made on the activity, as "method(args)".</summary>
		public static readonly List<string> calls = new List<string>();

		static void Record(string method, object[] args)
		{
			calls.Add(method + "(" + string.Join(",", args) + ")");
			Debug.Log("Android activity: " + calls[calls.Count - 1]);
		}

		public void Call(string method, params object[] args)
		{
			Record(method, args);
			if (method == "loadRewardVideoAd")
				EngineLoop.NextFrame(() => GameObject.Find(callbackObject)?.SendMessage("OnShowAdSuccess", args[0].ToString()));
			else if (method == "exitGame") Application.Quit();
		}
		public T Call<T>(string method, params object[] args)
		{
			Record(method, args);
			return default;
		}
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		readonly string className;
		public AndroidJavaClass(string className) { this.className = className; }
		public T GetStatic<T>(string field) where T : class
		{
			if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity" && typeof(T) == typeof(AndroidJavaObject))
				return new AndroidJavaObject() as T;
			throw new UnityException("java.lang.NoSuchFieldError: " + field);
		}
	}

	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string message) : base(message) { }
	}

	/// <summary>3D rigidbody: moved by its velocity, forces and gravity in the physics step.</summary>
	public class Rigidbody : Component
	{
		internal Vector3 force;
		public Vector3 velocity { get; set; }
		public float mass { get; set; } = 1f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void AddForce(Vector3 f) => force += f;
	}
}
