// Stand-in for Unity's social API: the static class UnityEngine.Social and, in UnityEngine.SocialPlatforms,
// IUserProfile and a local platform that signs in the player named by SOCIAL_PLAYER (default "player1";
// SOCIAL_SIGNIN_FAIL=1 makes sign-in fail), gives the players listed in SOCIAL_FRIENDS as friends, and
// keeps achievements and friends in memory; achievement and score reports are logged ("SOCIAL ...").
// SignInStandIn holds what tests read and set; it is no part of any SDK.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static LocalPlatform active;

		public static LocalPlatform Active
		{
			get
			{
				if (active == null)
				{
					active = new LocalPlatform(new LocalUser());
				}
				return active;
			}
			set
			{
				active = value;
			}
		}

		public static LocalUser localUser
		{
			get { return Active.localUser; }
		}

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Active.ReportProgress(achievementID, progress, callback);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			Active.ReportScore(score, board, callback);
		}

		public static void ShowAchievementsUI()
		{
			Active.ShowAchievementsUI();
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	// What the tests read and set.
	public static class SignInStandIn
	{
		// Achievement id -> progress: the highest percentage reported, or the steps added by IncrementAchievement.
		public static Dictionary<string, double> Achievements = new Dictionary<string, double>();
		// Friends that Social.localUser.LoadFriends returns (Play Games / Game Center).
		public static List<(string id, string userName)> Friends = new List<(string id, string userName)>();
		// Friends that FB.API("/me/friends") returns, a page of FacebookPageSize at a time.
		public static List<(string id, string first_name, string last_name, string name)> FacebookFriends = new List<(string id, string first_name, string last_name, string name)>();
		internal const int FacebookPageSize = 2;
		// App invite links sent through FB.Mobile.AppInvite.
		public static List<string> Invites = new List<string>();
		// Platform screens asked for: "achievements", "leaderboard <id>".
		public static List<string> ShownUI = new List<string>();

		// Signs everyone out (Play Games, Social, Facebook) and forgets what was reported, invited and set.
		public static void Reset()
		{
			Achievements.Clear();
			Friends.Clear();
			FacebookFriends.Clear();
			Invites.Clear();
			ShownUI.Clear();
			Social.Active = null;
			GooglePlayGames.PlayGamesPlatform.instance = null;
			Facebook.Unity.FB.Forget();
		}

		internal static string Player
		{
			get
			{
				string name = Environment.GetEnvironmentVariable("SOCIAL_PLAYER");
				return string.IsNullOrEmpty(name) ? "player1" : name;
			}
		}

		// The players listed in SOCIAL_FRIENDS (comma-separated): the local player's friends on every network.
		internal static string[] SettingFriends
		{
			get { return (Environment.GetEnvironmentVariable("SOCIAL_FRIENDS") ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries); }
		}

		internal static bool SignInFails
		{
			get { return Environment.GetEnvironmentVariable("SOCIAL_SIGNIN_FAIL") == "1"; }
		}

		// Keeps an achievement's progress and says so on the log.
		internal static void Achieve(string achievementID, double progress)
		{
			Achievements[achievementID] = progress;
			Debug.Log("SOCIAL achievement " + achievementID + " " + progress.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}

		// Answers come on the main loop at the next frame, as the platforms answer later and from their own threads.
		internal static void Later(Action action)
		{
			Engine.RunOnNextFrame(action);
		}

		internal static void Answer(Action<bool> callback, bool success)
		{
			if (callback != null)
			{
				Later(() => callback(success));
			}
		}
	}

	class Friend : IUserProfile
	{
		public string id { get; set; }
		public string userName { get; set; }
	}

	public class LocalUser
	{
		internal bool signedIn;
		Texture2D picture;
		IUserProfile[] friendList = new IUserProfile[0];

		internal LocalUser()
		{
			id = string.Empty;
			userName = string.Empty;
		}

		public string id { get; private set; }
		public string userName { get; private set; }

		public Texture2D image
		{
			get { return picture; }
		}

		public IUserProfile[] friends
		{
			get { return friendList; }
		}

		public void Authenticate(Action<bool> callback)
		{
			string player = SignInStandIn.Player;
			bool ok = !SignInStandIn.SignInFails;
			SignInStandIn.Later(() =>
			{
				signedIn = ok;
				id = ok ? player : string.Empty;
				userName = id;
				picture = ok ? new Texture2D(96, 96) : null;
				callback(ok);
			});
		}

		public void LoadFriends(Action<bool> callback)
		{
			if (signedIn)
			{
				List<IUserProfile> found = new List<IUserProfile>();
				foreach (var f in SignInStandIn.Friends)
				{
					found.Add(new Friend { id = f.id, userName = f.userName });
				}
				foreach (string name in SignInStandIn.SettingFriends)
				{
					found.Add(new Friend { id = name, userName = name });
				}
				friendList = found.ToArray();
			}
			SignInStandIn.Answer(callback, signedIn);
		}
	}

	// The platform Social answers with until one is activated (Game Center on a device).
	public class LocalPlatform
	{
		internal readonly LocalUser user;

		internal LocalPlatform(LocalUser user)
		{
			this.user = user;
		}

		public LocalUser localUser
		{
			get { return user; }
		}

		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (user.signedIn)
			{
				double old;
				SignInStandIn.Achievements.TryGetValue(achievementID, out old);
				SignInStandIn.Achieve(achievementID, Math.Max(old, progress));
			}
			SignInStandIn.Answer(callback, user.signedIn);
		}

		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (user.signedIn)
			{
				Debug.Log("SOCIAL score " + board + " " + score);
			}
			SignInStandIn.Answer(callback, user.signedIn);
		}

		public void ShowAchievementsUI()
		{
			SignInStandIn.ShownUI.Add("achievements");
			Debug.Log("SOCIAL achievements shown");
		}
	}
}
