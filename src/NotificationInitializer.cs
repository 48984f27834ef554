using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;

public class NotificationInitializer : MonoBehaviour, IInitializer
{
	private static NotificationList notificationList;
	private string status = "waiting";

	public void Initialize(System.Action<bool> success)
	{
		// load notification list
		notificationList = NotificationList.Load("air-balloon-notifications");

		// 5 different notifs for 5 days
		List<int> notifs = new List<int> {  0, 1, 2, 3, 4 };
		// A random comparison shuffles which message goes with which day on each launch.
		notifs.Sort((x, y) => Random.value < 0.5f ? -1 : 1);   // ramdom notif order

		// get language manager
		LanguageManager lm = LanguageManager.Instance;

		// schedule notif for daily bonus
		CancelNotification("notif_day0");
		// Clears the previous run's five ids before they are re-added.
		CancelNotification("notif_day1");
		CancelNotification("notif_day2");
		CancelNotification("notif_day3");
		CancelNotification("notif_day4");

		for (int i = 0; i < notifs.Count; ++i)
		{
			// Day i fires after (i + 1) days: i = 0 gives 86400 s and i = 4 gives 432000 s. The
			// body key is "dailyNotif" plus the shuffled index, for example dailyNotif3.
			AddNotification("notif_day" + i, (i + 1) * 60 * 60 * 24, lm.GetTextValue("dailyNotifTitle"), lm.GetTextValue("dailyNotif" + notifs[i]));
		}

		// commit the notifs
		notificationList.UnscheduleAll();
		// Cancels any system notifications and drops past items before saving. Real scheduling
		// happens only on pause or quit.
		notificationList.Save("air-balloon-notifications");

		status = "success";
		success.Invoke(true);
	}

	/// <summary>
	/// Cancels the notification with resquested ID
	/// </summary>
	/// <param name="notifID">Notif ID.</param>
	public static void CancelNotification(string notifID)
	{
		// Requires Initialize to have loaded notificationList first.
		notificationList.RemoveNotification(notifID);
	}

	/// <summary>
	/// Adds a local notification
	/// </summary>
	/// <param name="notifID">unique notif ID : add 3 notif with same ID will replace the 2 first notif</param>
	/// <param name="seconds">notification delay in second</param>
	/// <param name="title">notification title</param>
	/// <param name="body">notification title</param>
	public static void AddNotification(string notifID, long seconds, string title, string body)
	{
		CancelNotification(notifID);
		notificationList.AddNotification(notifID, title, body, (int)seconds);
	}

	void OnApplicationPause(bool aPaused)
	{
		// Lifecycle events arriving before Initialize are ignored.
		if (notificationList == null)
			return;

		if (aPaused)
		{
			notificationList.UnscheduleAll();
			// Unscheduling first keeps the same item from being scheduled twice.
			notificationList.ScheduleAll();
			notificationList.Save("air-balloon-notifications");
		}
		else
		{
			// if user is online, cancel all scheduled notification so that no popup appears
			notificationList.UnscheduleAll();
			notificationList.Save("air-balloon-notifications");
		}
	}

	void OnApplicationQuit()
	{
		if (notificationList == null)
			return;

		// when app is quit, schedule the notifications
		notificationList.UnscheduleAll();
		notificationList.ScheduleAll();
		notificationList.Save("air-balloon-notifications");
	}

	/// <summary>
	/// Returns the name of this component - used for status info
	/// </summary>
	/// <returns>The name.</returns>
	public string GetName()
	{
		return "Notification";
	}

	/// <summary>
	/// Returns the status of this component - used for status info
	/// </summary>
	/// <returns>The status.</returns>
	public string GetStatus()
	{
		return status;
	}
}
