// Stand-in for Noodle's news client and Android permission helper: no news server and no device.
// Sessions, shown creatives, more-games requests and granted permissions are counted and logged; there is never a push campaign to show.
using System.Collections.Generic;
using UnityEngine;

public static class NoodleNewsClient
{
	static NoodleNewsClient()
	{
		EngineLoop.resetHandlers += () =>
		{
			sessionsStarted = creativesShown = moreGamesShown = 0;
			store = null;
			trackingAllowed = false;
		};
	}

	/// <summary>Not vendor API: what the news client was told and asked.</summary>
	public static int sessionsStarted { get; private set; }
	public static string store { get; private set; }
	public static bool trackingAllowed { get; private set; }
	public static int creativesShown { get; private set; }
	public static int moreGamesShown { get; private set; }

	public static void StartSession(string store, bool trackingAllowed)
	{
		sessionsStarted++;
		NoodleNewsClient.store = store;
		NoodleNewsClient.trackingAllowed = trackingAllowed;
		Debug.Log("news session started (store " + store + ", tracking " + (trackingAllowed ? "allowed" : "declined") + ")");
	}

	/// <summary>False: no push campaign reaches this machine.</summary>
	public static bool ShowPushCampaign() => false;

	public static void ShowCreative()
	{
		creativesShown++;
		Debug.Log("news creative shown");
	}

	public static void ShowMoreGames()
	{
		moreGamesShown++;
		Debug.Log("more games shown");
	}
}

public static class NoodlePermissionGranter
{
	public enum NoodleAndroidPermission { WRITE_EXTERNAL_STORAGE }

	static readonly HashSet<NoodleAndroidPermission> granted = new HashSet<NoodleAndroidPermission>();

	static NoodlePermissionGranter()
	{
		EngineLoop.resetHandlers += granted.Clear;
	}

	/// <summary>Not vendor API: the permissions asked for and granted.</summary>
	public static IReadOnlyCollection<NoodleAndroidPermission> grantedPermissions => granted;

	public static void GrantPermission(NoodleAndroidPermission permission)
	{
		granted.Add(permission);
		Debug.Log("permission granted: " + permission);
	}
}
