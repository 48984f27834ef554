/*
 * Turns gameplay events into Google Play Games achievements. One-shot achievements go through
 * UnlockAchievement, which reports full progress through Unity's Social API. Counted ones go
 * through ProgressAchievement, which adds to a locally stored counter and sends the same increment
 * to PlayGamesPlatform. Distance tiers are remembered in static flags for the process lifetime,
 * while the daily-play streak is rebuilt from a comma-separated list of day seeds kept in
 * PlayerPrefs. Only ExceedDistance checks the Clan of the Cloud login before reporting.
 */
using UnityEngine;
using GooglePlayGames;

class AchievmentManager
{
	/// <summary>
	/// Each flag is set once its tier is reported, so ExceedDistance reports each distance tier at
	/// most once per process; the flags are not persisted, so a new session reports again.
	/// </summary>
	private static bool exceedDistanceBronze = false;
	private static bool exceedDistanceSilver = false;
	private static bool exceedDistanceGold = false;

	/// <summary>
	/// Each tier keeps its own stored counter, keyed by its ID and capped at the given target.
	/// </summary>
	private static readonly ProgressAchievement crashBronze = new ProgressAchievement("ACHIEVEMENT_ID_CRASH_BRONZE", 50);
	private static readonly ProgressAchievement crashSilver = new ProgressAchievement("ACHIEVEMENT_ID_CRASH_SILVER", 100);
	private static readonly ProgressAchievement crashGold = new ProgressAchievement("ACHIEVEMENT_ID_CRASH_GOLD", 200);

	private static readonly ProgressAchievement runTotalBronze = new ProgressAchievement("ACHIEVEMENT_ID_RUN_TOTAL_BRONZE", 2000);
	private static readonly ProgressAchievement runTotalSilver = new ProgressAchievement("ACHIEVEMENT_ID_RUN_TOTAL_SILVER", 5000);
	private static readonly ProgressAchievement runTotalGold = new ProgressAchievement("ACHIEVEMENT_ID_RUN_TOTAL_GOLD", 10000);

	/// <summary>
	/// The three thresholds are checked independently, so one call with positionX 600 reports
	/// bronze and silver together; the comparisons are strict, so exactly 50, 500 or 1500 does not
	/// count.
	/// </summary>
	public static void ExceedDistance (float positionX)
	{
		if (!elvevo.social.ClanOfTheCloudUtil.isLogged) {
			return;
		}

		if (positionX > 50f && !exceedDistanceBronze) {
			exceedDistanceBronze = true;
			UnlockAchievement ("ACHIEVEMENT_ID_DISTANCE_BRONZE");
		}
		if (positionX > 500f && !exceedDistanceSilver) {
			UnlockAchievement ("ACHIEVEMENT_ID_DISTANCE_SILVER");
			exceedDistanceSilver = true;
		}
		if (positionX > 1500f && !exceedDistanceGold) {
			UnlockAchievement ("ACHIEVEMENT_ID_DISTANCE_GOLD");
			exceedDistanceGold = true;
		}
	}

	/// <summary>
	/// Every crash adds 1 to all three tiers at once; the logged percentages come from the local
	/// counters, so 25 crashes logs 50, 25 and 12.5.
	/// </summary>
	public static void Crash ()
	{
		ProgressAchievement (crashBronze, 1);
		ProgressAchievement (crashSilver, 1);
		ProgressAchievement (crashGold, 1);

		Debug.Log ("crash 50 perccent = " + crashBronze.GetPercent ());		
		Debug.Log ("crash 100 perccent = " + crashSilver.GetPercent ());		
		Debug.Log ("crash 200 perccent = " + crashGold.GetPercent ());		
	}

	public static void PlayInARow ()
	{
		// The stored list has the form "A,B," with a comma after each seed, and the extra leading
		// comma makes every entry comma-bounded. For example, stored "" becomes "," here; today's
		// seed ",S," is missing, so "S," is appended and "S," is stored, and later lookups find
		// ",S,".
		string playedSeeds = "," + PlayerPrefs.GetString ("playedSeeds", string.Empty);
		// Each seed is looked up between commas, so it never matches inside a longer stored seed.
		if (!playedSeeds.Contains (getSeed (0))) {
			playedSeeds += getSeed (0).Substring (1);
			PlayerPrefs.SetString ("playedSeeds", playedSeeds.Substring (1));
		}

		// Earlier days come from getSeed(1), getSeed(2) and so on, so these checks need an
		// unbroken run of consecutive days ending today; while a run holds, the unlock is reported
		// again on every call.
		if (playedSeeds.Contains (getSeed (0)) && playedSeeds.Contains (getSeed (1))) {
			UnlockAchievement ("ACHIEVEMENT_ID_PLAY_2_DAYS");
		} 
		if (playedSeeds.Contains (getSeed (0)) && playedSeeds.Contains (getSeed (1)) 
			&& playedSeeds.Contains (getSeed (2)) && playedSeeds.Contains (getSeed (3))
			&& playedSeeds.Contains (getSeed (4))) {
			UnlockAchievement ("ACHIEVEMENT_ID_PLAY_5_DAYS");
		} 
		if (playedSeeds.Contains (getSeed (0)) && playedSeeds.Contains (getSeed (1)) 
			&& playedSeeds.Contains (getSeed (2)) && playedSeeds.Contains (getSeed (3))
			&& playedSeeds.Contains (getSeed (4)) && playedSeeds.Contains (getSeed (5))
			&& playedSeeds.Contains (getSeed (6)) && playedSeeds.Contains (getSeed (7))
			&& playedSeeds.Contains (getSeed (8)) && playedSeeds.Contains (getSeed (9))) {
			UnlockAchievement ("ACHIEVEMENT_ID_PLAY_10_DAYS");
		} 
	}

	public static void UnlockBalloonCollection (int totalUnlockedBalloonCount)
	{
		if (totalUnlockedBalloonCount >= 2) {
			UnlockAchievement ("ACHIEVEMENT_ID_BALLOONS_2");
		}
		if (totalUnlockedBalloonCount >= 10) {
			UnlockAchievement ("ACHIEVEMENT_ID_BALLOONS_10");
		}
		if (totalUnlockedBalloonCount >= 20) {
			UnlockAchievement ("ACHIEVEMENT_ID_BALLOONS_20");
		}
	}

	public static void PlayWithFriends (int friendsCount)
	{
		if (friendsCount >= 1) {
			UnlockAchievement ("ACHIEVEMENT_ID_FRIENDS_1");
		}
		if (friendsCount >= 4) {
			UnlockAchievement ("ACHIEVEMENT_ID_FRIENDS_4");
		}
		if (friendsCount >= 10) {
			UnlockAchievement ("ACHIEVEMENT_ID_FRIENDS_10");
		}
	}

	public static void ConnectToFacebook ()
	{
		UnlockAchievement ("ACHIEVEMENT_ID_FACEBOOK");
	}

	/// <summary>
	/// Adds the run distance to all three total-distance tiers; Play Games gets the raw distance
	/// even once the local counter has reached its cap.
	/// </summary>
	public static void CumulateMeters (int distance)
	{
		ProgressAchievement (runTotalBronze, distance);
		ProgressAchievement (runTotalSilver, distance);
		ProgressAchievement (runTotalGold, distance);

		Debug.Log ("runTotalBronze perccent = " + runTotalBronze.GetPercent ());		
		Debug.Log ("runTotalSilver perccent = " + runTotalSilver.GetPercent ());		
		Debug.Log ("runTotalGold perccent = " + runTotalGold.GetPercent ());
	}

	/// <summary>
	/// Builds ",&lt;year&gt;&lt;dayOfYear&gt;," from the server time shifted back by delta days,
	/// with no padding; the enclosing commas keep day 1 distinct from day 11 of the same year.
	/// </summary>
	private static string getSeed (double delta)
	{
		return "," + GameStatic.SERVER_TIME.AddDays (-delta).Year.ToString () +
		GameStatic.SERVER_TIME.AddDays (-delta).DayOfYear.ToString () + ",";
	}

	/// <summary>
	/// The local counter is updated first, then the same increment goes to Play Games; the result
	/// callback ignores the outcome.
	/// </summary>
	private static void ProgressAchievement (ProgressAchievement pa, int increment)
	{
		pa.Increment (increment);
		PlayGamesPlatform.Instance.IncrementAchievement (pa.GetID (), increment, success => {});
	}

	/// <summary>
	/// A progress of 100 marks the achievement as fully unlocked; the result is not checked.
	/// </summary>
	private static void UnlockAchievement (string id)
	{
		Social.ReportProgress (id, 100, success => {});
	}
}
