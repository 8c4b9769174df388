// Stand-in for the Heyzap ads library: ads are not rebuilt, so calls are only recorded.
using UnityEngine;

namespace Heyzap
{
	/// <summary>Where a banner shows; the game's AdManager takes it and asks its own activity for the banner.</summary>
	public class HZBannerShowOptions
	{
		public string Position { get; set; }
	}

	public static class HeyzapAds
	{
		static HeyzapAds()
		{
			EngineLoop.resetHandlers += () => mediationTestSuiteShown = 0;
		}

		/// <summary>Not vendor API: how many times the mediation test suite was asked for.</summary>
		public static int mediationTestSuiteShown { get; private set; }

		public static void ShowMediationTestSuite() => mediationTestSuiteShown++;
	}
}
