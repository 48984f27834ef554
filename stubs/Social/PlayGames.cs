// Stand-in for the Google Play Games plug-in (GooglePlayGames, .BasicApi, .OurUtils): the platform that
// Social routes to once activated, signing in the player named by SOCIAL_PLAYER, with its access token
// derived from that name; achievements go to SignInStandIn (see SocialPlatforms.cs), and the
// achievement reports and the leaderboard screen are logged ("SOCIAL ...").
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : LocalPlatform
	{
		internal static PlayGamesPlatform instance;
		public static bool DebugLogEnabled;

		PlayGamesPlatform() : base(new PlayGamesLocalUser())
		{
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new PlayGamesPlatform();
				}
				return instance;
			}
		}

		// The configuration built by src sets no option; an instance already made is kept.
		public static void InitializeInstance(GooglePlayGames.BasicApi.PlayGamesClientConfiguration configuration)
		{
			if (instance != null)
			{
				Log("already initialized");
				return;
			}
			instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			Log("activated");
			return Instance;
		}

		public bool IsAuthenticated()
		{
			return user.signedIn;
		}

		public void IncrementAchievement(string achievementID, int steps, Action<bool> callback)
		{
			if (user.signedIn)
			{
				double old;
				SignInStandIn.Achievements.TryGetValue(achievementID, out old);
				SignInStandIn.Achieve(achievementID, old + steps);
			}
			SignInStandIn.Answer(callback, user.signedIn);
		}

		public void ShowLeaderboardUI(string leaderboardId)
		{
			SignInStandIn.ShownUI.Add("leaderboard " + leaderboardId);
			Debug.Log("SOCIAL leaderboard " + leaderboardId + " shown");
		}

		public string GetUserImageUrl()
		{
			return user.signedIn ? "https://play-games.example/avatar/" + Uri.EscapeDataString(user.id) + ".png" : null;
		}

		static void Log(string message)
		{
			if (DebugLogEnabled)
			{
				Debug.Log("[Play Games] " + message);
			}
		}
	}

	public class PlayGamesLocalUser : LocalUser
	{
		internal PlayGamesLocalUser()
		{
		}

		public string accessToken
		{
			get { return signedIn ? "gpg-token-" + id : null; }
		}
	}
}

namespace GooglePlayGames.BasicApi
{
	public class PlayGamesClientConfiguration
	{
		PlayGamesClientConfiguration()
		{
		}

		public class Builder
		{
			public PlayGamesClientConfiguration Build()
			{
				return new PlayGamesClientConfiguration();
			}
		}
	}
}

namespace GooglePlayGames.BasicApi.SavedGame
{
	// src names this namespace in a using line and takes nothing from it; a namespace needs a type to be
	// seen from another assembly.
	internal class Placeholder
	{
	}
}

namespace GooglePlayGames.OurUtils
{
	public static class PlayGamesHelperObject
	{
		public static void RunOnGameThread(Action action)
		{
			Engine.RunOnNextFrame(action);
		}
	}
}
