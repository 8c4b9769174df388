/*
 * Rebuilds the app's scheduled Android local notifications from three sources: time-locked levels,
 * a fixed Inspector list, and upcoming seasons whose hat item is still locked. SetupLevelPush
 * clears the message list and fills it through AddMessage with a title, action text and delay in
 * seconds per message. It then cancels every notification already scheduled and schedules one per
 * collected message. It reads GameManager, SeasonManager, CustomizationManager and Language
 * through their static instances, so those must be ready when it runs.
 */
namespace Prime31
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;

	public class PushManager : MonoBehaviourGUI
	{

        /// <summary>
        /// Assigned in Start, so it is still null for code that runs before this object's first
        /// frame.
        /// </summary>
        public static PushManager Instance { get; private set; }

        public List<PushMessage> staticPushMessages;

        /// <summary>
        /// Rebuilt from scratch on each SetupLevelPush call.
        /// </summary>
        private List<PushMessage> activeMessages = new List<PushMessage>();

		void Start()
		{
            Instance = this;			
		}

        private void AddMessage(string title, string actionTitle, double secondsFromNow)
        {
            PushMessage message = new PushMessage();
            // The cast drops the fraction, so 90.7 seconds becomes 90.
            message.secondsFromNow = (long)secondsFromNow;
            message.title = title;
            message.actionTitle = actionTitle;

            activeMessages.Add(message);
        }

        public void SetupLevelPush()
        {
            activeMessages.Clear();

            if (!GameManager.Instance.premiumPurchased)
            {
                List<GameManager.World> ws = new List<GameManager.World>();
                ws = GameManager.Instance.GetWorlds();

                // Starts at index 1, so levels of the first world returned by GetWorlds never
                // produce a message.
                for (int i = 1; i < ws.Count; i++)
                {
                    for (int n = 0; n < ws[i].levels.Count; n++)
                    {
                        GameManager.Level l = ws[i].levels[n];

                        // Only levels still locked and never scored get a message, and only for
                        // players without the premium purchase.
                        if (l.unlockTimeStamp > DateTime.UtcNow && l.highScore == 0)
                        {
                            TimeSpan span = l.unlockTimeStamp - DateTime.UtcNow;

                            AddMessage(Language.Get("PUSH_LEVELUNLOCKED"), Language.Get("PUSH_PLAYNOW"), span.TotalSeconds);
                        }
                    }
                }
            }

            for (int i = 0; i < staticPushMessages.Count; i++)
            {
                // Equals daysFromNow whole days, give or take the gap between the two clock reads;
                // 3 days gives about 259200 seconds.
                TimeSpan span = DateTime.UtcNow.AddDays(staticPushMessages[i].daysFromNow) - DateTime.UtcNow;

                AddMessage(Language.Get(staticPushMessages[i].title), Language.Get(staticPushMessages[i].actionTitle), span.TotalSeconds);
            }


            if (SeasonManager.Instance)
            {
                List<SeasonManager.Season> seasons = SeasonManager.Instance.GetUpcomingSeasons();

                for (int i = 0; i < seasons.Count; i++)
                {
                    if (!CustomizationManager.Instance.IsSeasonItemUnlocked(seasons[i].seasonId, CustomizationManager.CustomizationType.hat))
                    {
                        // GetUpcomingSeasons returns each season with only the one duration inside
                        // its window, so index 0 is that upcoming start.
                        SeasonManager.Date start = seasons[i].seasonDurations[0].start;
                        DateTime seasonStart = new DateTime(start.year, start.month, start.day);
                        // The start date is midnight with no time zone, subtracted from UTC now.
                        TimeSpan span = seasonStart - DateTime.UtcNow;

                        string seasonName = SeasonManager.Instance.GetLocalizedSeasonName(seasons[i].seasonId);
                        AddMessage(seasonName, Language.Get("PUSH_SEASON").Replace("<SEASON>", seasonName), span.TotalSeconds);
                    }
                }
            }
			
			// Clears everything scheduled earlier, so calling this again replaces the previous
			// schedule instead of adding to it.
			EtceteraAndroid.cancelAllNotifications();

			for (int i = 0; i < activeMessages.Count; i++)
			{
                PushMessage pm = activeMessages[i];

				EtceteraAndroid.scheduleNotification( new AndroidNotificationConfiguration( pm.secondsFromNow, pm.title, pm.actionTitle, string.Empty ) { groupKey = "GROUPKEY", isGroupSummary = true } );
			}
        }

        [Serializable]
        public class PushMessage
        {
            public string title;
            public string actionTitle;
            /// <summary>
            /// Used only for entries in staticPushMessages; generated messages get their delay
            /// straight in seconds.
            /// </summary>
            public int daysFromNow;
            
            [HideInInspector]
            public long secondsFromNow;
        }
	}
}
