/*
 * Signs the player in to Google Play Games at start. On success it logs in to Clan of the Cloud
 * with the Play Games user ID and access token, then loads the game scene. A failed Play Games
 * sign-in loads the game scene at once, without Clan of the Cloud.
 */
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames;
using GooglePlayGames.OurUtils;
using GooglePlayGames.BasicApi.SavedGame;
using CotcSdk;
using UnityEngine.SocialPlatforms;
using elvevo.social;


public class PlayGamesConnect : MonoBehaviour
{
	private void GoPlay ()
	{
		GameStatic.autoReplayAtStart = false;
		Application.LoadLevel ("game");
	}

	private void Start ()
	{
		PLog.Log ("Authentificate Play game services");
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();
		
		// The platform is initialized and activated before Social.localUser.Authenticate, so the
		// Social API goes through Play Games.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	void ProcessAuthentication (bool success)
	{
		PLog.Log ("Authentificate success : " + success);
		if (success) {
			PLog.Log ("call RunOnGameThread");
			// Hands the Clan of the Cloud login to the game thread, so the login and the later
			// scene load run on Unity's main thread.
			PlayGamesHelperObject.RunOnGameThread (LoginToClanOfTheCloud);
		} else {
			PLog.Log ("Failed to Authentificate");
			GoPlay ();
		}
	}
	
	private void LoginToClanOfTheCloud ()
	{
		// The cast relies on Play Games being the active social platform, which Start sets up.
		ClanOfTheCloudInitializer.LoginToClanOfTheCloud (LoginNetwork.GooglePlayGames, Social.localUser.id, ((PlayGamesLocalUser)Social.localUser).accessToken).Done (logged => GoPlay ());
	}

	private Promise<bool> FetchFriends() {
		Promise<bool> promise = new Promise<bool> ();
		return promise;
	}


	void ShowInfo ()
	{
		PLog.Log ("show infos ::");
			
		PLog.Log ("PGS ID : " + Social.localUser.id);
		PLog.Log ("PGS name : " + Social.localUser.userName);
		PLog.Log ("PGS image : " + PlayGamesPlatform.Instance.GetUserImageUrl ());
		PLog.Log ("accessToken : " + ((PlayGamesLocalUser)Social.localUser).accessToken);
		PLog.Log ("image : " + ((PlayGamesLocalUser)Social.localUser).image);
	}

	// Update is called once per frame
	void Update ()
	{
		
	}
}
