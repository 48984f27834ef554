/*
 * Runs social sign-in as steps on a Chain. PlayGamesUtil adds Google Play Games steps that store
 * login info and friend lists on the chain's root. SocialInitializer adds the steps to one chain
 * in this order: Facebook init, cloud install detection and init, server time, resume, Play Games
 * login, cloud login and profile, new-player detection, friend loading and notification, and
 * marking the player as old. Each step either continues with DoNext or stops with Cut, and static
 * status fields record how far login got.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using elvevo.chain;
using elvevo.social;
using CotcSdk;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using Facebook.Unity;
using Facebook.MiniJSON;

namespace elvevo.social {
class PlayGamesUtil
{
    public 	PlayGamesUtil()
    {
    }
	/// <summary>
	/// If the player is already authenticated, stores network, user ID and access token under
	/// "loginInfo" and continues at once. Otherwise it configures and activates the platform, then
	/// stores the same data when authentication succeeds, or cuts the step when it fails.
	/// </summary>
	static public Chain Login (Chain todo)
	{
		todo.Todo (()=>
			{
				if(PlayGamesPlatform.Instance.IsAuthenticated())
				{
					
					Dictionary<string, object> data = new Dictionary<string, object> ();
					data["network"] = LoginNetwork.GooglePlayGames;
					data["userID"] = Social.localUser.id;
					data["token"] = (Social.localUser as PlayGamesLocalUser).accessToken;
					todo.root.StoreData("loginInfo", data);
					
					todo.DoNext();
				}
				else
				{
					PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder ().Build ();
					PlayGamesPlatform.InitializeInstance (config);
					PlayGamesPlatform.DebugLogEnabled = false;
					
					PlayGamesPlatform.Activate ();
					
					// The callback may arrive off the Unity main thread, so both paths are
					// marshalled back before touching the chain.
					Social.localUser.Authenticate ((bool success) => {
						PLog.Log("Social.localUser.Authenticate success : "+success);
						if (success)
						{
							PlayGamesHelperObject.RunOnGameThread(() => {
								PLog.Log("sending success thread");
								Dictionary<string, object> data = new Dictionary<string, object> ();
								data["network"] = LoginNetwork.GooglePlayGames;
								data["userID"] = Social.localUser.id;
								data["token"] = (Social.localUser as PlayGamesLocalUser).accessToken;
								todo.root.StoreData("loginInfo", data);
								
								todo.DoNext();
								
							});
						}
						else
						{
							PlayGamesHelperObject.RunOnGameThread(() => {
								PLog.Log("sending fail thread");
								todo.Cut();
							});

						}

					});
					
				}
			});
		return todo;
	}
	/// <summary>
	/// For an old user, stores an empty friend list under "networkFriends" and continues without a
	/// query. Otherwise it loads Play Games friends and keeps each one's id and user name.
	/// </summary>
	static public void GetFriendsList(Chain todo)
	{
		todo.Todo (() => {
			Dictionary<string, object> result = new Dictionary<string, object> ();
			List<SocialNetworkFriend> friends = new List<SocialNetworkFriend> ();
			result ["network"] = LoginNetwork.GooglePlayGames;

			if (ClanOfTheCloudUtil.isOldUser) {
				result["friends"] = friends ;
				todo.root.StoreData ("networkFriends", result);
				todo.DoNext ();
			}else{

				
				Social.localUser.LoadFriends((bool ok)=>{
					if(ok)
					{
						foreach(IUserProfile user in Social.localUser.friends)
						{
							friends.Add(new SocialNetworkFriend(user.id, string.Empty, string.Empty, user.userName));
						}
						result ["friends"] = friends;
						todo.root.StoreData ("networkFriends", result);
						todo.DoNext ();
					}
					else
					{
						if (todo.todoCount > 3)
						{
							todo.Cut();
						}
						else
						{
							todo.RetryIn(10);
						}
					}
					
				});
			}
		});
		
	}



}
}


public class SocialInitializer : MonoBehaviour , IInitializer{
	public static FacebookStatus facebookStatus = FacebookStatus.notConnected;
	public static SocialInitializer instance = null;

	public enum PrimaryStatus {notConnected,connecting,canceled,connected};
	public enum FacebookStatus{notConnected,connecting,connected};
	static public PrimaryStatus primaryStatus = PrimaryStatus.notConnected;
	private Action<bool> successCallback;
	private string status = "waiting";

	/// <summary>
	/// The static instance points to the most recently awakened component.
	/// </summary>
	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Saves the callback so the Facebook init step can report start-up as done.
	/// </summary>
	public void Initialize(Action<bool> success)
    {
		successCallback = success;
		StartSocialProcess("start");
	}
		
	public void StartSocialProcess(string msg)
	{
		// A new chain is built only when the status is not connected or was canceled, so calls
		// made while connecting or already connected do nothing.
		if(primaryStatus == PrimaryStatus.notConnected || primaryStatus == PrimaryStatus.canceled)
		{
			Chain socialChain = new Chain ("InitFacebook");
			socialChain.verbose = true;
			// On the start-up run ("start"), successCallback fires once the Facebook init step either
			// continues or is cut, so start-up is reported as done before the cloud and Play Games
			// steps finish; a restart from the menu has no start-up to report to.
			FacebookUtil.InitFacebook(socialChain)
				.OnCut(o =>{primaryStatus = PrimaryStatus.canceled;
					if (msg == "start") successCallback(true);
				})
				.OnNext(o =>{
					if (msg == "start") successCallback(true);
				});

			ClanOfTheCloudUtil.DetectInstall(socialChain.Child("detect install"));

			ClanOfTheCloudUtil.InitCloud(socialChain.Child("init cloud"));

			ClanOfTheCloudUtil.GetServerTime(socialChain.Child("CotC get server time"));
			ClanOfTheCloudUtil.TryToResume(socialChain.Child("CotC resume"));

			PlayGamesUtil.Login(socialChain.Child("init PGS"))
				.OnNext(o=>{ PLog.Log("you are now logged");})
				.OnCut(o => {
					// A canceled status lets a later StartSocialProcess build a fresh chain.
					primaryStatus = PrimaryStatus.canceled;
					PLog.Log("not logged...");
				});

			ClanOfTheCloudUtil.Login(socialChain.Child("CotC login"));

			ClanOfTheCloudUtil.GetPlayerProfile(socialChain.Child("CotC player profile"));
			ClanOfTheCloudUtil.DetectNewPlayer(socialChain.Child("CotC detect new player"));
			PlayGamesUtil.GetFriendsList(socialChain.Child("GPG get friends list"));
			ClanOfTheCloudUtil.FetchFriends(socialChain.Child("CotC fetch friends"));
			ClanOfTheCloudUtil.NotifyNewFriends(socialChain.Child("CotC notify new friends"));


			ClanOfTheCloudUtil.MarkAsOldPlayer(socialChain.Child("CotC mark as old Player"))
				.OnNext(o => {
					// Primary status becomes connected only when the final step succeeds. Facebook
					// status is marked connected only if FB also reports a login.
					primaryStatus = PrimaryStatus.connected;
					PLog.Log("Player is fully logged !!");
					if(FB.IsLoggedIn)
					{
						facebookStatus = FacebookStatus.connected;
					}
				});

			socialChain.Begin();
		}
	}

	public void LinkToFacebook()
	{
		// Setting the status to connecting first makes repeat calls ignored while linking runs. A
		// cut at Facebook login or at the friend fetch resets it to notConnected, and a successful
		// friend fetch sets it to connected.
		if(facebookStatus == FacebookStatus.notConnected)
		{
			facebookStatus = FacebookStatus.connecting;
			Chain chainFB = new Chain("FB Login");
			chainFB.verbose = true;
			FacebookUtil.Login(chainFB)
				.OnCut(o =>{
					facebookStatus = FacebookStatus.notConnected;
				});

			ClanOfTheCloudUtil.DetectNewFacebookPlayer(chainFB.Child("detect facebook user"));
			ClanOfTheCloudUtil.LinkToFacebook(chainFB.Child("linking to facebook"));
			FacebookUtil.FetchFriends (chainFB.Child ("fetch FB friends"))
				.OnCut (o => {
					facebookStatus = FacebookStatus.notConnected;
				})
				.OnNext (o => {
					facebookStatus = FacebookStatus.connected;
				});

			chainFB.Begin();
		}
	}

    public string GetName()
    {
        return "Social";
    }
    public string GetStatus()
    {
        return status;
    }
}
