// Stand-in for Prime31's Google Play Game Services plugin: no account server. Sign-in is kept in
// memory (authenticate and the silent attempt sign the local player in; signOut ends it), and while
// signed in, unlocked achievements, achievement steps and best scores are kept in memory. Each change is logged.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class PlayGameServices
	{
		static readonly HashSet<string> unlocked = new HashSet<string>();
		static readonly Dictionary<string, int> steps = new Dictionary<string, int>();
		static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();
		static bool signedIn;

		static PlayGameServices()
		{
			EngineLoop.resetHandlers += Reset;
		}

		/// <summary>Not vendor API: achievements unlocked while signed in.</summary>
		public static IReadOnlyCollection<string> unlockedAchievements => unlocked;
		/// <summary>Not vendor API: steps reported per incremental achievement.</summary>
		public static IReadOnlyDictionary<string, int> achievementSteps => steps;
		/// <summary>Not vendor API: the best score submitted per leaderboard.</summary>
		public static IReadOnlyDictionary<string, long> scores => bestScores;
		/// <summary>Not vendor API: how often the achievements and leaderboards screens were asked for.</summary>
		public static int achievementsShown { get; private set; }
		public static int leaderboardsShown { get; private set; }

		public static bool isSignedIn() => signedIn;

		public static void authenticate() => SignIn(true);

		/// <summary>The game asks for this only after the player signed in before, so it succeeds.</summary>
		public static void attemptSilentAuthentication() => SignIn(true);

		public static void signOut() => SignIn(false);

		static void SignIn(bool signIn)
		{
			if (signedIn != signIn) Debug.Log("Play Games: " + (signIn ? "signed in" : "signed out"));
			signedIn = signIn;
		}

		public static void showAchievements()
		{
			if (signedIn) achievementsShown++;
		}

		public static void showLeaderboards()
		{
			if (signedIn) leaderboardsShown++;
		}

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			if (signedIn && unlocked.Add(achievementId)) Debug.Log("Play Games: achievement unlocked " + achievementId);
		}

		public static void incrementAchievement(string achievementId, int numSteps)
		{
			if (!signedIn) return;
			steps[achievementId] = (steps.TryGetValue(achievementId, out int s) ? s : 0) + numSteps;
			Debug.Log("Play Games: achievement " + achievementId + " at " + steps[achievementId] + " steps");
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (signedIn && (!bestScores.TryGetValue(leaderboardId, out long best) || score > best))
			{
				bestScores[leaderboardId] = score;
				Debug.Log("Play Games: best score " + score + " on " + leaderboardId);
			}
		}

		static void Reset()
		{
			unlocked.Clear(); steps.Clear(); bestScores.Clear();
			signedIn = false;
			achievementsShown = leaderboardsShown = 0;
		}
	}
}
