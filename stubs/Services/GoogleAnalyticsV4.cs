// Stand-in for the Google Analytics V4 asset script: events logged are kept in a list tests can read.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	/// <summary>Every event logged, as "category/action/label/value".</summary>
	public static List<string> Events = new List<string>();

	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Events.Add(eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}
}
