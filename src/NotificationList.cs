using System;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

[System.Serializable]
public class NotificationList
{
	[SerializeField]
	public List<NotificationItem> notifications = new List<NotificationItem>();

	/// <summary>
	/// Loads from playerPrefs
	/// </summary>
	/// <param name="name">Name or key de playerpref.</param>
	public static NotificationList Load(string name)
	{
		// A missing key yields an empty list.
		string data = PlayerPrefs.GetString(name, string.Empty);
		if (data == string.Empty)
			return new NotificationList();
		return JsonUtility.FromJson<NotificationList>(data);
	}


	/// <summary>
	/// Add a notification
	/// </summary>
	/// <param name="id">Notif ID.</param>
	/// <param name="title">Notification title.</param>
	/// <param name="body">Notification body.</param>
	/// <param name="seconds">Seconds from now at when the notif will be published</param>
	public void AddNotification(string id, string title, string body, int seconds)
	{
		// compute schedule time
		DateTime publish = DateTime.Now.AddSeconds(seconds);

		// add new notif
		NotificationItem ni = new NotificationItem();
		ni.id = id;
		ni.title = title;
		ni.body = body;
		// Stored as a culture-formatted string. If TryParse cannot read it back, IsPast is false
		// and Schedule skips the item.
		ni.publishTime = publish.ToString();
		notifications.Add(ni);
	}

	/// <summary>
	/// Removes the notification with resquested ID
	/// </summary>
	/// <param name="id">Notif ID.</param>
	public void RemoveNotification(string id)
	{
		for (int i = 0; i < notifications.Count; ++i)
		{
			NotificationItem ni = notifications[i];
			if (ni.id == id)
			{
				// The i-- keeps the index on the element that moved into this slot, so every entry
				// with the id is removed.
				notifications.Remove(ni);
				i--;
			}
		}
	}

	/// <summary>
	/// Save the notification list to player prefs
	/// </summary>
	/// <param name="name">name or playerpref key to save to</param>
	public void Save(string name)
	{
		string data = JsonUtility.ToJson(this);
		PlayerPrefs.SetString(name, data);
	}

	/// <summary>
	/// Unshedule all notifications
	/// </summary>
	public void UnscheduleAll()
	{
		for (int i = 0; i < notifications.Count; ++i)
		{
			NotificationItem ni = notifications[i];
			// 0 marks an item as not currently scheduled.
			EtceteraAndroid.cancelNotification(ni.androidNotifID);
			ni.androidNotifID = 0;

			// for the popup bonus which is past -> delete
			if (ni.IsPast())
			{
				// Past items are dropped here so ScheduleAll never schedules them.
				notifications.Remove(ni);
				i--;
				continue;
			}
		}
	}

	/// <summary>
	/// Schedule all notifications.
	/// </summary>
	public void ScheduleAll()
	{
		for (int i = 0; i < notifications.Count; ++i)
		{
			NotificationItem ni = notifications[i];
			ni.Schedule();
		}
	}
}


[System.Serializable]
public class NotificationItem
{
	public string id;
	public string title;
	public string body;
	public string publishTime;
	public int androidNotifID;

	/// <summary>
	/// Gets a value indicating whether this instance already happened.
	/// </summary>
	/// <value><c>true</c> if this instance is past; otherwise, <c>false</c>.</value>
	public bool IsPast()
	{
		DateTime date;
		if (DateTime.TryParse(publishTime, out date) && date <= DateTime.Now)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Schedule this item
	/// </summary>
	public void Schedule()
	{
		// compute time to show notif
		DateTime date;
		if (DateTime.TryParse(publishTime, out date))
		{
			// The delay is the remaining time. The cast below truncates it to whole seconds.
			TimeSpan seconds = date.Subtract(DateTime.Now);

			// prepare a notification config
			var notifcationConfig = new AndroidNotificationConfiguration((long)seconds.TotalSeconds, title, body, string.Empty);
			notifcationConfig.groupKey = "airballoon-groupe";
			notifcationConfig.largeIcon = "ic_stat_ic_notification";
			notifcationConfig.smallIcon = "ic_stat_ic_notification";
			// send notification
			androidNotifID = EtceteraAndroid.scheduleNotification(notifcationConfig);
		}
	}
}
