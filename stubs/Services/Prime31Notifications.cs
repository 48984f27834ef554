// Stand-in for the Prime31 Etcetera plug-in's local notification scheduler (the device's).
// Scheduled notifications are kept, with their ids, until cancelled; tests read EtceteraAndroid.Scheduled.
// Scheduling and cancelling are logged (Debug.Log), as the device would list them.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
	public class AndroidNotificationConfiguration
	{
		public long secondsFromNow;
		public string title;
		public string subtitle;
		public string groupKey;
		public string largeIcon;
		public string smallIcon;

		public AndroidNotificationConfiguration(long secondsFromNow, string title, string subtitle, string tickerText)
		{
			this.secondsFromNow = secondsFromNow;
			this.title = title;
			this.subtitle = subtitle;
		}
	}

	public static class EtceteraAndroid
	{
		/// <summary>Notifications waiting on the device, by id.</summary>
		public static Dictionary<int, AndroidNotificationConfiguration> Scheduled = new Dictionary<int, AndroidNotificationConfiguration>();
		static int lastId;

		/// <summary>Schedules a notification and returns its id (never 0).</summary>
		public static int scheduleNotification(AndroidNotificationConfiguration config)
		{
			lastId++;
			Scheduled[lastId] = config;
			Debug.Log("NOTIFICATION #" + lastId + " scheduled in " + config.secondsFromNow + " s: " + config.title + " - " + config.subtitle);
			return lastId;
		}

		public static void cancelNotification(int notificationId)
		{
			if (Scheduled.Remove(notificationId))
			{
				Debug.Log("NOTIFICATION #" + notificationId + " cancelled");
			}
		}
	}
}
