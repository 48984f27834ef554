// Stand-in for the Google Analytics V4 asset script: each event logged is written to the log.
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
	{
		Debug.Log("ANALYTICS " + eventCategory + "/" + eventAction + "/" + eventLabel + "/" + value);
	}
}
