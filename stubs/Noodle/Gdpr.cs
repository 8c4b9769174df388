// Stand-in for Noodle's privacy-consent library: no popup is drawn. The consent popup answers its
// callback at once with the player's reply that the host sets (default: tracking declined) and keeps
// it as the standing consent, and logs the answer.
using System;
using UnityEngine;

namespace Noodle.Gdpr
{
	public static class Gdpr
	{
		static Gdpr()
		{
			EngineLoop.resetHandlers += () => IsTrackingAllowed = false;
		}

		public static bool IsTrackingAllowed { get; internal set; }
	}
}

namespace Noodle.Gdpr.UI
{
	public static class GdprConsentPopupWindow
	{
		static GdprConsentPopupWindow()
		{
			EngineLoop.resetHandlers += () => { answer = false; timesShown = 0; };
		}

		/// <summary>Not vendor API: what the player answers in the popup (true allows tracking).</summary>
		public static bool answer { get; set; }
		/// <summary>Not vendor API: how often the popup was shown.</summary>
		public static int timesShown { get; private set; }

		public static void Show(Action<bool> onClosed)
		{
			timesShown++;
			Gdpr.IsTrackingAllowed = answer;
			Debug.Log("privacy consent: tracking " + (answer ? "allowed" : "declined"));
			onClosed?.Invoke(answer);
		}
	}
}
