/*
 * Connects to the cloud service via the scene's CotcGameObject, tracks a server-aligned clock in
 * GameStatic.SERVER_TIME, and keeps player session objects in static fields. Initialize fills
 * Cloud and the clock anchors. ProcessAsNewPlayer and PrepareEventLoop work on the static Gamer,
 * GamerProfile and Loop. Update moves the clock forward each frame from local elapsed time.
 */
using System;
using CotcSdk;


using System.Collections.Generic;

using System.Dynamic;

using SmartLocalization;

using UnityEngine;

public class ClanOfTheCloudInitializerOld : MonoBehaviour, IInitializer {
	
	public static Cloud    Cloud;
	public static Gamer    Gamer;
	public static GamerProfile GamerProfile;
	public static DomainEventLoop Loop;
	/// <summary>
	/// The anchor pair: a server timestamp and the local time at which it was taken.
	/// </summary>
	private DateTime originalServerTime;
	private DateTime createdServerTime;

	public static bool isConnected = false;

	public string GetName()
	{
		return "Clan of the cloud";
	}
	
	private string status = "waiting";
	public string GetStatus()
	{
		return status;
	}

	public void Initialize(System.Action<bool> success)
	{
		status = "initializing";
		DateTime serverTime = DateTime.UtcNow;
		GameStatic.SERVER_TIME = serverTime;
		// Year digits and day-of-year digits are joined before parsing, so day 31 puts "31" after
		// the year and the seed stays fixed for the whole day.
		GameStatic.RND_SEED = int.Parse(serverTime.Year.ToString() + serverTime.DayOfYear.ToString());
		originalServerTime = GameStatic.SERVER_TIME;
		createdServerTime = DateTime.Now;

		var cotcobj = FindObjectOfType<CotcGameObject>();
		if(cotcobj == null)
		{
			status = "CotcGameObject not found";
			return;
		}
		
		// Any promise exception that no handler caught is logged, and its text becomes the status.
		Promise.UnhandledException += (object sender, ExceptionEventArgs e) => {
			PLog.Log("Unhandled exception: " + e.Exception.ToString());
			status = e.Exception.ToString();
		};
		
		cotcobj
			.GetCloud()
				.Done(cloud =>
			{
				Cloud = cloud;
				// Each request is retried once after 1000 ms. The object stored in UserData marks
				// the retry, so the next failure of that request aborts.
				Cloud.HttpRequestFailedHandler = e => {
					PLog.Log("Cloud.HttpRequestFailedHandler");
					if (e.UserData == null)
					{
						e.UserData = new object();
						e.RetryIn(1000);
					}
					else
					{
						e.Abort();
					}
				};

				Cloud.Ping().Done(arg => {
					// The server's "utc" string replaces the local seed time, and the anchors are
					// reset from it.
					DateTime.TryParse(arg.AsBundle().GetString("utc", null), out serverTime);
					GameStatic.SERVER_TIME = serverTime;
					GameStatic.RND_SEED = int.Parse(serverTime.Year.ToString() + serverTime.DayOfYear.ToString());
					originalServerTime = GameStatic.SERVER_TIME;
					createdServerTime = DateTime.Now;
				});

				status = "success";
				success(true);
			});
	}

	void Update()
	{
		// Anchors taken 90 seconds ago give the server timestamp plus 90 seconds.
		var deltaTime = DateTime.Now.Subtract(createdServerTime);
		GameStatic.SERVER_TIME = originalServerTime.Add(deltaTime);
	}

	public static Promise<bool> LoginToClanOfTheCloud(LoginNetwork network, string userID, string token)
	{
		PLog.Log("login to CotC : " + network.ToString() + " " + userID);
		Promise<bool> success = new Promise<bool>();

		return success;
	}

	/// <summary>
	/// Needs Gamer and GamerProfile already set. A player without a true "isUser" flag has a
	/// localized push sent to each friend, and the flag is then stored so the announcement happens
	/// once.
	/// </summary>
	public static Promise<bool> ProcessAsNewPlayer()
	{
		Promise<bool> success = new Promise<bool>();

		Gamer.Properties.GetKey("isUser").Catch((Exception e) => {
			success.Reject(e);
		}).Done((bundle) => {
			bool isOld = bundle.GetBool("isUser", false);
			PLog.Log("is user json : " + bundle.ToJson());
			PLog.Log("is old : " + isOld);
			if(!isOld)
			{
				PushNotification push = new PushNotification ();

				// Saved so the loop can switch language for each entry and restore the player's
				// language afterwards.
				SmartCultureInfo backupCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
				List<SmartCultureInfo> languages = LanguageManager.Instance.GetSupportedLanguages();
				for (int l = 0; l<languages.Count; ++l)
				{
					LanguageManager.Instance.ChangeLanguage(languages[l].languageCode);
					string messageNotif = LanguageManager.Instance.GetTextValue("newPlayerNotification");
					// Each language's "newPlayerNotification" text gets the display name in place
					// of "{friend}" and is added to the push under that language code.
					messageNotif = messageNotif.Replace("{friend}", (string)GamerProfile["displayName"]);
					push.Message(languages[l].languageCode, messageNotif);
				}
				LanguageManager.Instance.ChangeLanguage(backupCulture);

				Gamer.Community.ListFriends(false).Catch((Exception e) => {
					success.Reject(e);
				}).Done((NonpagedList<GamerInfo> gamersInfo) => {
					for (int idx = 0; idx < gamersInfo.Count; ++idx) {
						var gamerInfo = gamersInfo[idx];
						Bundle data = Bundle.CreateObject ();

						Gamer.Community.SendEvent (gamerInfo.GamerId, data, push).Done (dummy => PLog.Log ("Sent event to gamer " + gamerInfo.GamerId));

					}
					// Written after all sends are issued, not after they finish; with no friends
					// it is still written.
					Gamer.Properties.SetKey("isUser", new Bundle(true)).Catch((e) => {
						success.Reject(e);
					}).Done((arg) => {
						success.Resolve(true);
					});
				});
			}
			else
			{
				success.Resolve(true);
			}
		});
		return success;
	}

	private static void OnErrorLogin(Exception obj)
	{
		PLog.Log("error : " + obj.Message);
	}

	private static void PrepareEventLoop(Gamer newGamer)
	{
		PLog.Log("LOGGED : " + newGamer.GamerId);
		// Stops the previous gamer's loop so only one event loop runs before the new one starts.
		if (Gamer != null)
		{
			var oldGamerId = Gamer.GamerId;
			PLog.Log ("Current gamer " + oldGamerId + " has been dismissed");
			Loop.Stop ();
		}

		Gamer = newGamer;
		PLog.Log("CotC logged : " + Gamer.GamerId);
		Loop = Gamer.StartEventLoop ("private");
		Loop.ReceivedEvent += Loop_ReceivedEvent;
	}
	
	private static void Loop_ReceivedEvent (DomainEventLoop sender, EventLoopArgs e)
	{
		PLog.Log ("Received event of type " + e.Message.Type + ": " + e.Message.ToJson());
	}
}
