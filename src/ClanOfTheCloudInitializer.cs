/*
 * Connects to the cloud service through the scene's CotcGameObject, keeps a server-aligned clock
 * in GameStatic.SERVER_TIME, and holds the logged-in player's session in static fields. Initialize
 * must run first because it fills Cloud. LoginToClanOfTheCloud then sets Gamer, Loop and
 * GamerProfile, which ProcessAsNewPlayer reads. Update advances the clock every frame by local
 * elapsed time. Status goes from "waiting" to "initializing", then to "success" or an error text.
 */
using System;
using CotcSdk;


using System.Collections.Generic;

using System.Dynamic;

using SmartLocalization;

using UnityEngine;

public class ClanOfTheCloudInitializer : MonoBehaviour, IInitializer {
	
	/// <summary>
	/// Shared by every static method below; each stays null until its cloud, login or profile call
	/// has completed.
	/// </summary>
	public static Cloud    Cloud;
	public static Gamer    Gamer;
	public static GamerProfile GamerProfile;
	public static DomainEventLoop Loop;
	/// <summary>
	/// A server timestamp and the local clock reading taken at the same moment, which Update uses
	/// to extrapolate the current server time.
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
		// Local UTC seeds the clock so SERVER_TIME is usable before the ping reply arrives.
		DateTime serverTime = DateTime.UtcNow;
		GameStatic.SERVER_TIME = serverTime;
		// The seed is the year's digits followed by the day-of-year's digits: day 7 appends "7"
		// and day 145 appends "145" to the four-digit year, so the value changes once per day.
		GameStatic.RND_SEED = int.Parse(serverTime.Year.ToString() + serverTime.DayOfYear.ToString());
		originalServerTime = GameStatic.SERVER_TIME;
		createdServerTime = DateTime.Now;

		var cotcobj = FindObjectOfType<CotcGameObject>();
		// On this path no cloud is created and the success callback is not invoked; only the
		// status reports the problem.
		if(cotcobj == null)
		{
			status = "CotcGameObject not found";
			return;
		}
		
		Promise.UnhandledException += (object sender, ExceptionEventArgs e) => {
			PLog.Log("Unhandled exception: " + e.Exception.ToString());
			status = e.Exception.ToString();
		};
		
		cotcobj
			.GetCloud()
				.Done(cloud =>
			{
				Cloud = cloud;
				// A request's first failure has no UserData, so it is marked and retried after
				// 1000 ms. A second failure finds the mark and aborts, giving each request at most
				// one retry.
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

				// Replaces the local seed with the server's "utc" value and re-anchors the clock
				// using the same seed formula.
				Cloud.Ping().Done(arg => {
					DateTime.TryParse(arg.AsBundle().GetString("utc", null), out serverTime);
					GameStatic.SERVER_TIME = serverTime;
					GameStatic.RND_SEED = int.Parse(serverTime.Year.ToString() + serverTime.DayOfYear.ToString());
					originalServerTime = GameStatic.SERVER_TIME;
					createdServerTime = DateTime.Now;
				});

				// Reported as soon as the cloud exists, without waiting for the ping, so callers
				// may briefly see the local-time clock.
				status = "success";
				success(true);
			});
	}

	void Update()
	{
		// If the anchors were taken 5 seconds ago, SERVER_TIME becomes the anchored server time
		// plus 5 seconds.
		var deltaTime = DateTime.Now.Subtract(createdServerTime);
		GameStatic.SERVER_TIME = originalServerTime.Add(deltaTime);
	}

	/// <summary>
	/// Resolves true once login and the profile load both succeed, or rejects with the failing
	/// step's error.
	/// </summary>
	public static Promise<bool> LoginToClanOfTheCloud(LoginNetwork network, string userID, string token)
	{
		PLog.Log("login to CotC : " + network.ToString() + " " + userID);
		Promise<bool> success = new Promise<bool>();

		Cloud.
			Login(network, userID, token, false, null)
				.Catch((Exception e) => {
			PLog.Log("fail to login : " + e.Message);
					success.Reject(e);
		}).Done((Gamer newGamer) => {
			// Must run before the profile request because it assigns the static Gamer used next.
			PrepareEventLoop(newGamer);

			Gamer.Profile.
				Get().
					Catch((Exception e) => {
				PLog.Log("fail to get profile");
						success.Reject(e);
			}).Done((GamerProfile profile) => {
				GamerProfile = profile;
				PLog.Log("profile loaded hello " + (string)GamerProfile["displayName"]);
				// Set only here, after the profile is stored, so a true value implies GamerProfile
				// is available.
				isConnected = true;
				success.Resolve(true);
			});
		});
		return success;
	}

	/// <summary>
	/// Reads the "isUser" property. If it is absent or false, a localized push is sent with an
	/// empty event to every friend, and the property is then set to true, so later calls just
	/// resolve true.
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

				SmartCultureInfo backupCulture = LanguageManager.Instance.CurrentlyLoadedCulture;
				List<SmartCultureInfo> languages = LanguageManager.Instance.GetSupportedLanguages();
				for (int l = 0; l<languages.Count; ++l)
				{
					// Switches the active language for each entry; the player's language is put
					// back after the loop.
					LanguageManager.Instance.ChangeLanguage(languages[l].languageCode);
					string messageNotif = LanguageManager.Instance.GetTextValue("newPlayerNotification");
					messageNotif = messageNotif.Replace("{friend}", (string)GamerProfile["displayName"]);
					push.Message(languages[l].languageCode, messageNotif);
					Debug.Log("culture info : " + languages[l].languageCode);
				}
				LanguageManager.Instance.ChangeLanguage(backupCulture);

				Gamer.Community.ListFriends(false).Catch((Exception e) => {
					success.Reject(e);
				}).Done((NonpagedList<GamerInfo> gamersInfo) => {
					// The sends are started without being awaited, and the flag is written right
					// after. With zero friends the flag is still set.
					for (int idx = 0; idx < gamersInfo.Count; ++idx) {
						var gamerInfo = gamersInfo[idx];
						Bundle data = Bundle.CreateObject ();

						Gamer.Community.SendEvent (gamerInfo.GamerId, data, push).Done (dummy => PLog.Log ("Sent event to gamer " + gamerInfo.GamerId));

					}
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

	/// <summary>
	/// Keeps one event loop at a time: the previous gamer's loop is stopped before the new gamer's
	/// loop starts on the "private" domain.
	/// </summary>
	private static void PrepareEventLoop(Gamer newGamer)
	{
		PLog.Log("LOGGED : " + newGamer.GamerId);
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
