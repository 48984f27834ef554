using CotcSdk;
using Facebook.Unity;
using SmartLocalization;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Takes care of the facebook initialization, of the facebook login and of the server login with facebook.
/// </summary>
public class FacebookInitializer : MonoBehaviour, IInitializer
{
	/// <summary>
	/// Stays "waiting" until the FB.Init callback overwrites it.
	/// </summary>
	private string status = "waiting";

	/// <summary>
	/// Returns the name of this component - used for status info
	/// </summary>
	/// <returns>The name.</returns>
	public string GetName()
	{
		return "Facebook";
	}

	/// <summary>
	/// Returns the status of this component - used for status info
	/// </summary>
	/// <returns>The status.</returns>
	public string GetStatus()
	{
		return status;
	}

	/// <summary>
	/// Initializes the social network
	/// </summary>
	public void Initialize(System.Action<bool> success)
	{
		// automatically initialize facebook
		FB.Init(() =>
		{
			// autoconnect the achievment managers
			AchievmentManager.ConnectToFacebook();
			// The login state is only shown in the status text. Initialize reports success whether
			// or not the player is logged in.
			status = "succeed. Logged in : " + FB.IsLoggedIn;
			success.Invoke(true);
		});
	}

	/// <summary>
	/// Starts a facebook login ..
	/// </summary>
	public static Promise<Done> Login()
	{
		// The promise is settled only inside the callbacks. It resolves only after the account
		// conversion, the friend fetch and the new-user check have all finished.
		Promise<Done> task = new Promise<Done>();

		// set the permission we want to fetch
		List<string> permissions = new List<string> { "public_profile", "email", "user_friends" };

		// trigger facebook login
		FB.LogInWithReadPermissions(permissions, result =>
		{
			// A login without an error can still leave the player logged out, so both cases
			// reject.
			if (result.Error != null)
			{
				task.Reject(new Exception());
				return;
			}
			if (!FB.IsLoggedIn)
			{
				task.Reject(new Exception());
				return;
			}

			// automatch the achievment managers
			AchievmentManager.ConnectToFacebook();

			// get login data from facebook
			AccessToken token = AccessToken.CurrentAccessToken;
			// The token is read only after the IsLoggedIn check has passed.
			string userId = token.UserId;
			string accessToken = token.TokenString;

			// update COTC login info
			ClanOfTheCloudInitializer.Gamer.Account.Convert(LoginNetwork.Facebook, userId, accessToken)

				// on error -> exit with error
				.Catch(e =>
				{
					task.Reject(e);
				})

				// on social network connected
				.Done(o =>
				{
					OnFacebookConnected(task);
				});
		});
		return task;
	}


	/// <summary>
	/// Then facebook is connected in CotC, afterwards, try to list all friends
	/// </summary>
    private static void OnFacebookConnected(Promise<Done> task )
    {
		// Uses the default automatching = true.
		FetchFriends(ClanOfTheCloudInitializer.Gamer)
		.Catch(e =>
		{
			task.Reject(e);
		})
		.Done(o =>
		{
			// check for the completion of the friend list
			OnFriendsAdded(task);
		});
    }

	/// <summary>
	/// Friends list was fetched. Check if player is a new facebook user : send a notfication to friends.
	/// </summary>
	private static void OnFriendsAdded(Promise<Done> task)
	{
		// A missing key reads as false, so the first Facebook login of a gamer triggers the friend
		// notification.
		ClanOfTheCloudInitializer.Gamer.Properties.GetKey("isFacebookUser")
			.Catch(e =>
			{
				task.Reject(e);
			})
			.Done(bundle =>
			{
				bool isFacebookUser = bundle.GetBool("isFacebookUser", false);
				// new facebook user -> notify friends
				if (!isFacebookUser)
				{
					PushNotification push = new PushNotification();
					// The language is switched once per supported culture to fetch each localized
					// text. The player's culture is restored after the loop.
					SmartCultureInfo backupCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
					List<SmartCultureInfo> cultures = LanguageManager.Instance.GetSupportedLanguages();
					for (int i = 0; i < cultures.Count; ++i)
					{
						LanguageManager.Instance.ChangeLanguage(cultures[i].languageCode);
						string pushMsg = LanguageManager.Instance.GetTextValue("newPlayerNotification");
						// The "{friend}" placeholder in the localized text becomes this gamer's
						// display name.
						pushMsg = pushMsg.Replace("{friend}", ClanOfTheCloudInitializer.GamerProfile["displayName"]);
						push.Message(cultures[i].languageCode, pushMsg);
					}
					LanguageManager.Instance.ChangeLanguage(backupCulture);

					ClanOfTheCloudInitializer.Gamer.Community.ListFriends(false)
						.Catch(e =>
						{
							task.Reject(e);
						})
						.Done(gamersInfo =>
						{
							foreach (GamerInfo gamerInfo in gamersInfo)
							{
								// send event to a single gamer
								Bundle eventData = Bundle.CreateObject();
								// Sends are not awaited. A failed send is neither logged nor
								// reported, and the task resolves once all sends are issued.
								ClanOfTheCloudInitializer.Gamer.Community.SendEvent(gamerInfo.GamerId, eventData, push)
									.Done(dummy =>
									{
										PLog.Log("Sent event to gamer " + gamerInfo.GamerId);
									});

							}

							// change bool value in CotC
							ClanOfTheCloudInitializer.Gamer.Properties.SetKey("isFacebookUser", new Bundle(true));
							// The flag write is not awaited, so the promise resolves before the
							// key is stored.
							task.Resolve(new Done(Bundle.CreateObject()));
						});
				}
				else
				{
					task.Resolve(new Done(Bundle.CreateObject()));
				}
			});
	}

	/// <summary>
	/// Fetchs the friends of this facebook user.
	/// </summary>
	public static Promise<SocialNetworkFriendResponse> FetchFriends(Gamer gamer, bool automatching = true)
    {
        // Any paging error is reported as SocialNetworkError, without the underlying cause.
        Promise<SocialNetworkFriendResponse> task = new Promise<SocialNetworkFriendResponse>();

        // We support pagination. Fire request to download all friend pages (recursive)
        DoFacebookRequestWithPagination("/me/friends", HttpMethod.GET).Then(result =>
        {
            // Send the list of friends downloaded to COTC.
            gamer.Community.ListNetworkFriends(LoginNetwork.Facebook, result, automatching).ForwardTo(task);
        }).Catch(ex =>
        {
            // We have not found any inner exceptions or error codes at this stage
            task.PostResult(ErrorCode.SocialNetworkError, "Facebook request failed");
        });
        return task;
    }

    /// <summary>
    /// Does the facebook request with pagination.
    /// </summary>
    private static Promise<List<SocialNetworkFriend>> DoFacebookRequestWithPagination(string query, HttpMethod method)
    {
        Promise<List<SocialNetworkFriend>> task = new Promise<List<SocialNetworkFriend>>();

        // fire request
        FB.API(query, method, result =>
        {
            // One accumulator list is created here and shared by every later page.
            DoFacebookRequestWithPagination(task, result, new List<SocialNetworkFriend>());
        });
        return task;
    }

    /// <summary>
    /// Recursive Does the facebook request with pagination.
    /// </summary>
    private static void DoFacebookRequestWithPagination(Promise<List<SocialNetworkFriend>> task, IGraphResult result, List<SocialNetworkFriend> addDataTo)
    {
        // An error on any page drops the friends gathered so far.
        if (result.Error != null)
        {
            Common.LogWarning("Error in facebook request: " + result.Error.ToString());
            task.PostResult(ErrorCode.SocialNetworkError, "Facebook/ Network #1");
            return;
        }

        try
        {
            // extract json
            Common.Log("FB response: " + result.RawResult);
            Bundle root = Bundle.FromJson(result.RawResult);
            List<Bundle> data = root["data"].AsArray();

            // create friends list from json
            foreach (Bundle friend in data)
            {
                // Each entry needs id, first_name, last_name and name. A missing field is handled
                // by the catch below.
                addDataTo.Add(new SocialNetworkFriend((string)friend["id"], (string)friend["first_name"], (string)friend["last_name"], (string)friend["name"]));
            }

            // see if there is next page
            string next = root["paging"]["next"];

            // no more pages
            if (data.Count == 0 || next == null)
            {
                // Paging stops on an empty page even when a next link is present.
                task.PostResult(addDataTo);
                return;
            }

            // continue with next page
            FB.API(next, HttpMethod.GET, res =>
            {
                // Passes the same list so pages accumulate. Each page starts from an FB.API
                // callback rather than a nested call.
                DoFacebookRequestWithPagination(task, res, addDataTo);
            });

        }
        catch (Exception ex)
        {
            Common.LogError("Error decoding FB data: " + ex.ToString());

            // Also covers a response with no "data" or "paging" member.
            task.PostResult(ErrorCode.SocialNetworkError, "Decoding facebook data: " + ex.Message);
        }
    }

}
