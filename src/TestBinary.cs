/*
 * Exercises Clan of the Cloud binary storage. Once the scene's CotcGameObject yields a Cloud, it
 * installs a retry policy, logs in anonymously, starts the private event loop and uploads a
 * four-byte array under the key gamecenterThumb. Each step starts from the previous step's promise
 * callback, so the order Start, Login, DidLogin, DoTest is fixed.
 */
using UnityEngine;
using CotcSdk;
using System;

public class TestBinary : MonoBehaviour
{
	
	public Texture2D textureTest;
	private byte[] jpg;


	
	private Cloud Cloud;
	private Gamer Gamer;
	private string FriendId;
	private DomainEventLoop Loop;
	
	// Use this for initialization
	void Start ()
	{	
		CotcGameObject cotcGameObject = FindObjectOfType (typeof(CotcGameObject)) as CotcGameObject;
		
		if (cotcGameObject == null) {

			Debug.LogError ("Please put a Clan of the Cloud prefab in your scene!");
			return;
		}

		// Logs promise failures that no Catch handled.
		Promise.UnhandledException += delegate(object sender, ExceptionEventArgs e) {
			PLog.Log("Unhandled exception: " + e.Exception.ToString());
		};
		
		cotcGameObject.GetCloud().Done(delegate(Cloud cloud) {
			Cloud = cloud;
			// UserData marks a request that has already failed once: the first failure retries
			// after one second and the second aborts, so each request is tried at most twice.
			Cloud.HttpRequestFailedHandler = delegate(HttpRequestFailedEventArgs e) {
				if(e.UserData == null) {
					e.UserData = new object();
					e.RetryIn(1000); // retry after 1 second
				} else {
					e.Abort();
				}
			};
			
			PLog.Log("Setup done");
			Login();
		});
	}

	void Login() {
		Cloud.LoginAnonymously().Then(delegate(Gamer gamer) {
			DidLogin(gamer);
		}).Catch(delegate(Exception ex) {
			CotcException cex = (CotcException) ex;
			PLog.Log("Failed to login: " + cex.ErrorCode + " (" + cex.HttpStatusCode + ")");
		});
	}
	
	void DidLogin(Gamer newGamer) {
		// A second login replaces the current gamer, and that gamer's event loop is stopped first
		// so its events stop arriving.
		if(Gamer != null) {
			Debug.LogWarning("Current gamer " + Gamer.GamerId + " has been dismissed");
			Loop.Stop();
		}
		
		Gamer = newGamer;
		Loop = Gamer.StartEventLoop("private");
		Loop.ReceivedEvent += Loop_ReceivedEvent;
		
		PLog.Log("Signed in successfully (ID = " + Gamer.GamerId + ")");
		
		DoTest ();
	}

	void Loop_ReceivedEvent (DomainEventLoop sender, EventLoopArgs e)
	{
		// Received events are only logged.
		Debug.Log("Received event of type " + e.Message.Type + ": " + e.Message.ToJson());
	}
	
	void DoTest() {
		PLog.Log ("--- start binary test ---");
	
		PLog.Log ("now encoding to png");
		byte[] fileUploadData = new byte[]{1,2,3,4};

		Gamer.GamerVfs.SetKeyBinary ("gamecenterThumb", fileUploadData)
			.Catch (delegate(Exception e) {
				PLog.Log ("fail : " + e.Message);
			}).Done(delegate(Done done) {
				PLog.Log ("upload success : " + done.Successful);
				PLog.Log ("upload data : " + done.ToJson());
			});
	}
}
