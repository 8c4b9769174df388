// Stand-in for the Messenger event system (Messenger, Callback<T>, Callback<T, U>): keeps listeners per
// event name and calls those of the broadcast's signature; Cleanup (called after each level load)
// forgets the listeners of every event not marked permanent.
using System;
using System.Collections.Generic;
using UnityEngine;

public delegate void Callback<T>(T arg1);
public delegate void Callback<T, U>(T arg1, U arg2);

public static class Messenger
{
	static readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();
	static readonly HashSet<string> permanent = new HashSet<string>();

	static Messenger()
	{
		EngineLoop.resetHandlers += () => { listeners.Clear(); permanent.Clear(); };
	}

	/// <summary>Keeps the event's listeners through Cleanup.</summary>
	public static void MarkAsPermanent(string eventType) => permanent.Add(eventType);

	/// <summary>Forgets the listeners of every event not marked permanent.</summary>
	public static void Cleanup()
	{
		foreach (string eventType in new List<string>(listeners.Keys))
			if (!permanent.Contains(eventType)) listeners.Remove(eventType);
	}

	public static void AddListener<T>(string eventType, Callback<T> handler) => Add(eventType, handler);
	public static void AddListener<T, U>(string eventType, Callback<T, U> handler) => Add(eventType, handler);

	public static void Broadcast<T>(string eventType, T arg1)
	{
		foreach (Delegate d in Listeners(eventType))
			if (d is Callback<T> callback) callback(arg1);
	}

	public static void Broadcast<T, U>(string eventType, T arg1, U arg2)
	{
		foreach (Delegate d in Listeners(eventType))
			if (d is Callback<T, U> callback) callback(arg1, arg2);
	}

	static void Add(string eventType, Delegate handler)
	{
		if (!listeners.TryGetValue(eventType, out List<Delegate> list)) listeners[eventType] = list = new List<Delegate>();
		if (list.Count > 0 && list[0].GetType() != handler.GetType())
			Debug.LogError("Messenger: listener for \"" + eventType + "\" has signature " + handler.GetType().Name + ", the event has " + list[0].GetType().Name);
		list.Add(handler);
	}

	// a copy, so listeners added while broadcasting are not called by this broadcast
	static List<Delegate> Listeners(string eventType) => listeners.TryGetValue(eventType, out List<Delegate> list) ? new List<Delegate>(list) : new List<Delegate>();
}
