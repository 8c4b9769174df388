// Stand-in for Prime31's Etcetera Android plugin and its MonoBehaviourGUI base class: no device.
// It keeps (and logs) the scheduled local notifications and counts (and logs) the requests for the store review page.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroid
	{
		static readonly List<AndroidNotificationConfiguration> scheduled = new List<AndroidNotificationConfiguration>();

		static EtceteraAndroid()
		{
			EngineLoop.resetHandlers += () => { scheduled.Clear(); reviewPageRequests = 0; };
		}

		/// <summary>Not vendor API: the notifications scheduled and not cancelled.</summary>
		public static IReadOnlyList<AndroidNotificationConfiguration> scheduledNotifications => scheduled;
		/// <summary>Not vendor API: how often the review page was asked for.</summary>
		public static int reviewPageRequests { get; private set; }

		public static void openReviewPageInPlayStore(bool openInBrowser)
		{
			reviewPageRequests++;
			Debug.Log("store review page opened");
		}

		public static void scheduleNotification(AndroidNotificationConfiguration config)
		{
			scheduled.Add(config);
			Debug.Log("notification scheduled in " + config.secondsFromNow + " s: " + config.title + " / " + config.subtitle);
		}

		public static void cancelAllNotifications()
		{
			scheduled.Clear();
			Debug.Log("notifications cancelled");
		}
	}

	public class AndroidNotificationConfiguration
	{
		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
			this.tickerText = tickerText;
		}

		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string tickerText;
		public string groupKey;
		public bool isGroupSummary;
	}

	/// <summary>The plugin's base for its demo scenes' on-screen buttons; here a plain MonoBehaviour.</summary>
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}
