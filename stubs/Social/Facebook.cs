// Stand-in for the Facebook SDK for Unity (Facebook.Unity): init, login of the player named by
// SOCIAL_PLAYER (SOCIAL_SIGNIN_FAIL=1 makes it fail), the Graph call "/me/friends" answered page by page
// from SignInStandIn.FacebookFriends and the players listed in SOCIAL_FRIENDS, and app invites recorded in
// SignInStandIn.Invites and logged ("FACEBOOK invite ...").
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace Facebook.Unity
{
	public enum HttpMethod
	{
		GET
	}

	public interface IResult
	{
		string Error { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IAppInviteResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		string RawResult { get; }
	}

	class Result : ILoginResult, IAppInviteResult, IGraphResult
	{
		public string Error { get; set; }
		public string RawResult { get; set; }
	}

	public class AccessToken
	{
		// Set by a successful login; a test may set it to null to log out.
		public static AccessToken CurrentAccessToken { get; set; }

		internal List<string> permissions;

		internal AccessToken(string userId, IEnumerable<string> permissions)
		{
			UserId = userId;
			TokenString = "fb-token-" + userId;
			this.permissions = new List<string>(permissions);
		}

		public string UserId { get; private set; }
		public string TokenString { get; private set; }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return AccessToken.CurrentAccessToken != null; }
		}

		internal static void Forget()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
		}

		public static void Init(Action onInitComplete)
		{
			SignInStandIn.Later(() =>
			{
				IsInitialized = true;
				onInitComplete();
			});
		}

		public static void ActivateApp()
		{
			Debug.Log(IsInitialized ? "[Facebook] app activated" : "[Facebook] ActivateApp before Init");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
		{
			string player = SignInStandIn.Player;
			bool fails = SignInStandIn.SignInFails;
			SignInStandIn.Later(() =>
			{
				Result result = new Result();
				if (!IsInitialized)
				{
					result.Error = "FB.Init has not been called";
				}
				else if (fails)
				{
					result.Error = "login failed for " + player;
					AccessToken.CurrentAccessToken = null;
				}
				else
				{
					AccessToken.CurrentAccessToken = new AccessToken(player, permissions);
				}
				callback(result);
			});
		}

		// Serves "/me/friends" (and the "next" links it gives, "/me/friends?offset=N").
		public static void API(string query, HttpMethod method, Action<IGraphResult> callback)
		{
			SignInStandIn.Later(() => callback(Graph(query, method)));
		}

		static Result Graph(string query, HttpMethod method)
		{
			Result result = new Result();
			AccessToken token = AccessToken.CurrentAccessToken;
			string path = query.Split('?')[0];
			int offset = 0;
			if (query.Contains("?offset="))
			{
				int.TryParse(query.Substring(query.IndexOf("?offset=") + 8), out offset);
			}
			if (token == null)
			{
				result.Error = "no access token for " + query;
			}
			else if (method != HttpMethod.GET || path != "/me/friends")
			{
				result.Error = "unknown request " + method + " " + query;
			}
			else
			{
				// Friends are listed only when the login asked for user_friends.
				var all = new List<(string id, string first_name, string last_name, string name)>();
				if (token.permissions.Contains("user_friends"))
				{
					all.AddRange(SignInStandIn.FacebookFriends);
					foreach (string name in SignInStandIn.SettingFriends)
					{
						all.Add((name, name, "", name));
					}
				}
				var data = new List<Dictionary<string, string>>();
				for (int i = offset; i < all.Count && i < offset + SignInStandIn.FacebookPageSize; i++)
				{
					data.Add(new Dictionary<string, string> { { "id", all[i].id }, { "first_name", all[i].first_name }, { "last_name", all[i].last_name }, { "name", all[i].name } });
				}
				var paging = new Dictionary<string, string>();
				if (offset + data.Count < all.Count)
				{
					paging["next"] = path + "?offset=" + (offset + data.Count);
				}
				result.RawResult = JsonSerializer.Serialize(new Dictionary<string, object> { { "data", data }, { "paging", paging } }, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
			}
			return result;
		}

		public static class Mobile
		{
			public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl, Action<IAppInviteResult> callback)
			{
				SignInStandIn.Later(() =>
				{
					Result result = new Result();
					if (!IsLoggedIn)
					{
						result.Error = "not logged in";
					}
					else
					{
						SignInStandIn.Invites.Add(appLinkUrl.ToString());
						Debug.Log("FACEBOOK invite " + appLinkUrl);
					}
					if (callback != null)
					{
						callback(result);
					}
				});
			}
		}
	}
}

namespace Facebook.MiniJSON
{
	// src names this namespace in a using line and takes nothing from it; a namespace needs a type to be
	// seen from another assembly.
	internal class Placeholder
	{
	}
}
