/*
 * Survives scene loads and calls Messenger.Cleanup after each level load.
 */
using UnityEngine;

public sealed class MessengerHelper : MonoBehaviour
{
	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void OnLevelWasLoaded(int unused)
	{
		Messenger.Cleanup();
	}
}
