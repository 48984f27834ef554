/*
 * Runs one session of the balloon game. Awake loads one of three skin scenes on top of the current
 * scene. Start finds the map, camera, HUD and sky, builds the map and spawns the last played
 * balloon. StartToPlay sets GameStatic.isPlaying and spawns the score markers. While isPlaying is
 * true, Update turns the balloon's horizontal movement into the HUD distance, the sky colour
 * blend, the camera and sky position, the balloon tilt and the closing of the tutorial. GameOver
 * ends the run once, saves the score and explodes the balloon. After an optional interstitial ad,
 * RedirectToGameOver picks which game-over panel to open.
 */
using UnityEngine;
using System.Collections;
using Facebook.Unity;
using System;
using elvevo.social;
using CotcSdk;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Heyzap;

public class GameManager : MonoBehaviour
{

	Map map;
	Camera cam;
	GameObject balloon;
	HUDPanel hud ;
	GameObject sky;
	public static int currentBalloonIndex = 0;
	Vector3 gameStartPos;
	Transform camTarget;
	private int currentSkyColorIndex=0;
	public Color[] skyColors;
	public Material skyMaterial;
	private float colorSkyTime;
	private float balloonXDelta;
	private float oldBallonX;
	public bool isPressed = false;
	GameObject explosion;
	bool tutoIsDisplayed =    false;
	float tutoProgress = 0;

	List<UserBestPosition> friendsPosition ;

	/// <summary>
	/// Set in Start from the price of the next locked balloon, so collecting stops at the amount
	/// that unlocks it.
	/// </summary>
	int jewelLimit ; // no more jewels after this limit

	void Awake()
	{


		// The fixed seed makes the pick the same on every launch with that seed. Next(3) returns
		// 0, 1 or 2, so the scene loaded is skin0, skin1 or skin2.
		System.Random rnd = new System.Random (GameStatic.RND_SEED);
		int i = rnd.Next (3);

		SceneManager.LoadScene ("skin"+i, LoadSceneMode.Additive);

	}

	// Use this for initialization
	void Start ()
	{


		if (SocialInitializer.primaryStatus == SocialInitializer.PrimaryStatus.connected) {
			AchievmentManager.PlayInARow ();
		}


		map = GameObject.Find ("Map").GetComponent<Map> ();
		cam = GameObject.Find ("Main Camera").GetComponent<Camera> ();
		hud = PanelManager.GetPanel<HUDPanel> ("HUDPanel");
		sky = GameObject.Find ("sky");

		// Update does nothing until StartToPlay sets isPlaying again.
		ClearGame ();

		Debug.Log ("---- START GAME MANAGER ----");
		// This must come before SetBalloon, which reads the startPoint object that Init creates
		// and may move to a saved checkpoint.
		map.Init ();

		SetBalloon (GameStatic.lastPlayedBallon.GetValue());
		// balloonXDelta is still 0 here, so the sky gets its first colour without moving on
		// through the blend.
		UpdateSkyColor ();
		UpdateSky ();


		if (GameStatic.balloonManager.HasLockedBalloon ()) {

			jewelLimit = GameStatic.balloonManager.GetNextFreeBalloonPrice();
		} else {

			// The cap is set so high that jewels are in effect unlimited once no balloon is
			// locked.
			jewelLimit = 999999;
		}

		if (GameStatic.autoReplayAtStart) {
			StartToPlay ();

		}

		HighscoreManager.Reload ();

	}

	public void IncJewel(){

		// With a cap of 100 and a count of 100, the jewel is ignored. The count never rises past
		// the cap by this method.
		if (GameStatic.jewelsCount.GetValue () >= jewelLimit)
			return;

		GameStatic.jewelsCount.Inc (1);

	}

	public void StartToPlay()
	{

		
		GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4> ().LogEvent("gameplay","startToPlay","n/a",1);
		SoundManager.PlayLoopTheme ("GameTheme");
		ElvevoPanel.ClosePanel ("HomePanel");
		ElvevoPanel.ClosePanel ("MainPanel");
		ElvevoPanel.OpenPanel ("HUDPanel");

		if (GameStatic.displayTutoAtStart.GetValue () == true) {
			ElvevoPanel.OpenPanel ("TutoPanel");

			tutoIsDisplayed = true;
		}

		GameStatic.isPlaying = true;
		// The markers are placed at the balloon's x, so the balloon created in Start must already
		// exist.
		InitHighScores ();
		
	}

	private void InitHighScoresFake(){

		int NBFAKE = 7;
		// With a daily best of 100, the running score starts at 255. Each marker subtracts a
		// random 5 to 24, so the first marker gets 231 to 250 and each later marker gets less.
		int fakeScore = (NBFAKE * 15) + 50 + (int)GameStatic.GetDailyBestScore();

		List<FriendScore> scoreList = HighscoreManager.GetFriendsScoreList ();
		friendsPosition = new List<UserBestPosition> ();


		for (int i = 0; i < NBFAKE; i++) {

			Texture2D tex = (Texture2D)Instantiate (Resources.Load ("profile/profile"+i, typeof(Texture2D)));

			Debug.Log ("adding fake friend");

			fakeScore -= UnityEngine.Random.Range (5, 25);


			FriendScore fs = new FriendScore (fakeScore, tex, null);

			GameObject g = (GameObject)Instantiate (Resources.Load ("UserBestPosition", typeof(GameObject)));

			g.transform.parent = map.transform;
			g.transform.position = new Vector3 (balloon.transform.position.x, 7, 0);

			UserBestPosition ubp = g.GetComponent<UserBestPosition> ();
			ubp.SetThumb (fs.avatarTexture);
			ubp.SetScore (fs.score);
			// The delta index counts down from 6 for the first marker to 0 for the last.
			ubp.SetDeltaX (NBFAKE - (i + 1), OnFriendScoreTarget);
			ubp.SetPastCallback (OnPastFriendScore);
			ubp.SetCount (NBFAKE);
			ubp.Animate ();

			friendsPosition.Add (ubp);


		}
		
	}
	private void InitHighScores ()
	{
		
		List<FriendScore> scoreList = HighscoreManager.GetFriendsScoreList ();
		friendsPosition = new List<UserBestPosition> ();

		AchievmentManager.PlayWithFriends (scoreList.Count - 1);

		// Each entry gets a marker parented to the map at height 7. Its delta index is Count minus
		// one minus its position, so three entries get 2, 1 and 0.
		for (int i = 0; i < scoreList.Count; i++) {

			FriendScore fs = scoreList [i];

			GameObject g = (GameObject)Instantiate (Resources.Load ("UserBestPosition", typeof(GameObject)));

			g.transform.parent = map.transform;
			g.transform.position = new Vector3 (balloon.transform.position.x, 7, 0);

			UserBestPosition ubp = g.GetComponent<UserBestPosition> ();
			ubp.SetThumb (fs.avatarTexture);
			ubp.SetGamerID (fs.gamerInfo.GamerId);

			// For the player's own entry, the marker shows the locally stored daily best rather
			// than the score in the list.
			if (fs.gamerInfo.GamerId == ClanOfTheCloudUtil.Gamer.GamerId) {
				ubp.SetScore (GameStatic.GetDailyBestScore ());
			} else {
				ubp.SetScore (fs.score);
			}
			ubp.SetDeltaX (scoreList.Count - (i + 1), OnFriendScoreTarget);
			ubp.SetPastCallback (OnPastFriendScore);
			ubp.SetCount (scoreList.Count);

			ubp.Animate ();

			friendsPosition.Add (ubp);


		}


		// With no list entries and a daily best over 10, a single marker shows the player's own
		// best. It has delta 0, no target callback, and it is not parented to the map.
		if (scoreList.Count == 0 && GameStatic.GetDailyBestScore () > 10) {

			GameObject g = (GameObject)Instantiate (Resources.Load ("UserBestPosition", typeof(GameObject)));
			g.name = "UserBestPosition";

			friendsPosition.Add (g.GetComponent<UserBestPosition> ());
			g.transform.position = new Vector3 (balloon.transform.position.x, 7, 0);

			UserBestPosition ubp = g.GetComponent<UserBestPosition> ();

			ubp.SetScore (GameStatic.GetDailyBestScore ());
			ubp.SetDeltaX (0, null);
			ubp.SetPastCallback (OnPastFriendScore);
			ubp.SetCount (1);
			ubp.Animate ();


		}

	}

	/// <summary>
	/// Registered on every marker through SetPastCallback. It notifies the marker's gamer with the
	/// balloon's x truncated to an int, but only when logged in and the marker is not the player's
	/// own.
	/// </summary>
	void OnPastFriendScore (UserBestPosition ubp)
	{

		SoundManager.PlayPastFriendScore ();

		int d = (int)balloon.transform.position.x;

		if (ClanOfTheCloudUtil.isLogged && ubp.GetGamerID() != ClanOfTheCloudUtil.Gamer.GamerId) {

			FriendsNotifier.NotifyForHighscore (ubp.GetGamerID(), d);

		}


		Debug.Log ("past score");
	}

	/// <summary>
	/// The argument is overwritten by the loop. Each call advances every marker that is still
	/// animating by one step, not just the one that raised it.
	/// </summary>
	void OnFriendScoreTarget (UserBestPosition ubp)
	{

		for (int i = 0; i < friendsPosition.Count; i++) {

			ubp = friendsPosition [i];

			if (ubp.IsAnimating ()) {

				ubp.IncDeltaX ();
			}

		}

	}


	public void SetBalloon (string balloonName)
	{


		if (balloon != null) {
			Destroy (balloon.gameObject);
		}

		balloon = (GameObject)Instantiate (Resources.Load ("Balloons/" + balloonName, typeof(GameObject)));
		balloon.name = "Balloon";

		// The start platform is dropped once five platforms lie ahead of it (a run resumed at a
		// later checkpoint), so a balloon chosen afterwards keeps the start position found first.
		GameObject startPoint = GameObject.Find ("startPoint");
		if (startPoint != null)
			gameStartPos = startPoint.transform.position;
		// oldBallonX is reset so that the first delta of the next Update is measured from the
		// start position, not from a previous balloon's x.
		oldBallonX = gameStartPos.x;
		balloon.transform.position = gameStartPos;
		camTarget = balloon.transform.FindChild ("camTarget");
		
	}


	private void ClearGame ()
	{
		GameStatic.isPlaying = false;
	}

	void Update ()
	{


		if (!GameStatic.isPlaying)
			return;


		// This is the distance moved this frame. It must be computed before UpdateSkyColor, which
		// consumes it.
		balloonXDelta = (balloon.transform.position.x - oldBallonX);
		oldBallonX = balloon.transform.position.x;

		CalculateDistance ();

		UpdateSkyColor ();
		UpdateSky ();

		Vector3 euler;
		euler = new Vector3 ();

		if (balloon.GetComponent<Ballon> ().isButtonDown) {
			// The target tilt is -10 degrees while the button is held and +10 otherwise. Lerping
			// by 0.03 each frame covers 3% of the remaining angle per frame.
			euler.z = -10;

			if (tutoIsDisplayed) {
				tutoProgress += Time.deltaTime;
			}

		}

		else {

			euler.z = 10;
			// Letting go resets the hold time, so the tutorial closes only after 0.8 seconds of
			// continuous holding.
			tutoProgress = 0;
		}

		if (tutoIsDisplayed && tutoProgress > 0.8f) {
			tutoIsDisplayed = false;
			ElvevoPanel.ClosePanel ("TutoPanel");
		}

		// oldBallonX already holds this frame's x at this point.
		AchievmentManager.ExceedDistance (oldBallonX);

		Quaternion quat = Quaternion.Euler (euler);
		balloon.transform.rotation = Quaternion.Lerp (balloon.transform.rotation, quat, 0.03f);
	}

	void UpdateSky ()
	{

		// Only x follows camTarget, and y and z are kept. The sky then copies the camera's x so it
		// stays centred horizontally.
		Vector3 pos = cam.transform.position;
		pos.x = camTarget.position.x;
		cam.transform.position = pos;

		Vector3 skyPos = sky.transform.position;
		skyPos.x = cam.transform.position.x;
		sky.transform.position = skyPos;

	}


	void UpdateSkyColor ()
	{


		// This blends colour i into i+1, and the last colour wraps to the first. At least one
		// colour is needed.
		Color colorA = skyColors [currentSkyColorIndex];
		int colorBIndex = currentSkyColorIndex + 1;
		if (colorBIndex == skyColors.Length)
			colorBIndex = 0;
		Color colorB = skyColors [colorBIndex];



		Color lerpColor = Color.Lerp (colorA, colorB, colorSkyTime);
		skyMaterial.SetColor ("_Color", lerpColor);
		// The 0.01 factor means 100 units of forward travel finish one blend. With three colours
		// the cycle goes 0→1, 1→2, 2→0. Any overshoot past 1 is dropped when the value resets.
		colorSkyTime += balloonXDelta * 0.01f;


		if (colorSkyTime >= 1) {
			colorSkyTime = 0;
			currentSkyColorIndex++;

			if (currentSkyColorIndex >= skyColors.Length) {
				currentSkyColorIndex = 0;
			}
		}

	}

	void CalculatePlatformDistance ()
	{


		RaycastHit2D hit = Physics2D.Raycast (balloon.transform.position + (Vector3.down * 1.1f), -Vector2.up);
	
		float s = (15 + hit.distance * 0.3f);

	}

	void CalculateDistance ()
	{
		float x = balloon.transform.position.x;   
		hud.SetDistance ((int)x);
	}

	public void GameOver (Collision2D coll)
	{



		// The crash platform and the analytics event are logged before the isPlaying guard, so
		// repeated collisions log each time but only the first one ends the run.
		string platformName = map.GetBalloonPlatformName (balloon);
		PLog.Log("CRASH ON : "+platformName);

		GameObject.Find ("GAv4").GetComponent<GoogleAnalyticsV4> ().LogEvent ("gameplay", "gameover", platformName, 1);


		Vector2 contactPosition = coll.contacts [0].point;


		if (!GameStatic.isPlaying)
			return;
		GameStatic.isPlaying = false;
		if (tutoIsDisplayed) {
			
			ElvevoPanel.ClosePanel ("TutoPanel");	
			tutoIsDisplayed = false;
		}




		NoLifePanel.LoseLife ();	
		// The score is the contact point's x truncated. A crash at x 57.8 scores 57.
		int score = (int)contactPosition.x;
		AchievmentManager.Crash ();
		AchievmentManager.CumulateMeters (score);

		// The returned flag means a new daily best, and it is passed on to choose the game-over
		// panel.
		bool needToSaveScore = SaveScore (contactPosition);



		ExplodeBalloon (contactPosition);	

		bool showAd = true;


		//ADS
		if (GameStatic.interstitialDelay.Check () && !GameStatic.noAdsPurchase.IsPurchased () && showAd) {
		
			// When the ad delay check passes and no-ads has not been bought, the ad path takes
			// over. Otherwise the game-over screen opens after 1.5 seconds.
			StartCoroutine (DisplayInterstitialAds (score, needToSaveScore));

		}else
			StartCoroutine (RedirectToGameOver (1.5f, score, needToSaveScore));

	}

	/// <summary>
	/// Returns true only when the contact x beats the stored daily best. In that case it stores the
	/// new best and, when logged in, posts it to the seed-specific leaderboard in the cross domain,
	/// sorted high to low.
	/// </summary>
	private bool SaveScore (Vector2 contactPosition)
	{

		float contactX = contactPosition.x;


		bool isHighscore = false;

		float dailyBest = GameStatic.GetDailyBestScore();
		if (dailyBest < contactX) {
			isHighscore = true;
			
			GameStatic.SetDailyBestScore (contactX);


			//Saving score on COTC
			if (ClanOfTheCloudUtil.isLogged) {

				PLog.Log("Saving score on "+GameStatic.RND_SEED);
				ClanOfTheCloudUtil.Gamer.Scores.Domain (GameStatic.CROSS_DOMAIN).Post ((long)contactX,"leaderboard"+GameStatic.RND_SEED , ScoreOrder.HighToLow, null, false).Catch (delegate(Exception e) {
					PLog.Log ("save score error " + e.Message);
				}).Done (delegate(PostedGameScore p) {		

					PLog.Log ("posted score success");

				});
			}


		}

		//Saving score on google play

		if (ClanOfTheCloudUtil.isLogged) {
			// This report runs on every crash while logged in, whether or not the score is a new
			// best.
			Social.ReportScore ((long)contactX, "YOUR_WORLD_LEADERBOARD_ID", (bool success) => {
			});
		}

	
		return isHighscore;
	}

	private void ExplodeBalloon (Vector2 contactPosition)
	{

		// The explosion is parented to the map at the contact point, and the camera shakes.
		explosion = (GameObject)Instantiate (Resources.Load ("BalloonExplosion", typeof(GameObject)));
	
		explosion.transform.parent = map.transform;
		explosion.transform.position = new Vector3 (contactPosition.x, contactPosition.y, 0);
		GameObject.Find ("Main Camera").GetComponent<CameraShaker> ().Shake ();

		SoundManager.PlayExplosion ();
	}

	IEnumerator DisplayInterstitialAds(int score,bool isHighscore){

		yield return new WaitForSeconds (1.5f);


		// The listener clears itself before redirecting, so later ad events cannot open the
		// game-over screen a second time.
		HZInterstitialAd.AdDisplayListener listener = delegate(string adState, string adTag) {

			Debug.Log("ad state : "+adState);

			if (adState.Equals("hide")
				|| adState.Equals("click")																				
				|| adState.Equals("failed")) {

				HZInterstitialAd.SetDisplayListener(null);

				StartCoroutine (RedirectToGameOver(0, score,isHighscore));

			} 

		};

		Debug.Log("ads available : "+HZInterstitialAd.IsAvailable());

		// When no ad is ready, the redirect happens at once, after the 1.5 second wait above.
		if (HZInterstitialAd.IsAvailable ()) {

			HZInterstitialAd.SetDisplayListener(listener);
			HZInterstitialAd.Show();

		}else

			StartCoroutine (RedirectToGameOver(0, score,isHighscore));

	}

	IEnumerator RedirectToGameOver(float delay,int score,bool isHighscore){

		yield return new WaitForSeconds (delay);

		// A score over 20 stops the tutorial from showing at the next start.
		if (score > 20) {
			GameStatic.displayTutoAtStart.SetValue (false);
		}

		ElvevoPanel.ClosePanel ("HUDPanel");
		ElvevoPanel.OpenPanel ("MainPanel");


		bool isFreemium = true;


		bool canOpenFacebook = GameStatic.facebookGameOver.Check();


		// If the player can already afford the next locked balloon, the Facebook panel is skipped.
		if (GameStatic.balloonManager.HasLockedBalloon () && GameStatic.balloonManager.GetNextFreeBalloonPrice () <= GameStatic.jewelsCount.GetValue ()) {

			canOpenFacebook = false;
		
		}


		if(!ClanOfTheCloudUtil.isLogged){ // not logged in, don try to open facebook
			
			canOpenFacebook = false;
		}



		// Panels are checked in order: daily best over 10, then Facebook, then rewarded video,
		// then basic. For example, with score 50, no new best, 80 jewels, a next price of 100 and
		// not logged in, the video panel opens if an ad is available, otherwise the basic panel.
		if (isHighscore && score > 10) {//daylyhighscore
			
			ElvevoPanel.OpenPanel ("GameOverHighScorePanel");

			ElvevoPanel.GetPanel<GameOverHighScorePanel> ("GameOverHighScorePanel").Init (score);

		} else if (canOpenFacebook) { //FACEBOOK
		
			
			// Which Facebook panel opens depends on whether the Facebook session is logged in:
			// invite if it is, login if it is not.
			if (FB.IsLoggedIn) {

				ElvevoPanel.OpenPanel ("GameOverFBInvitePanel");

				ElvevoPanel.GetPanel<GameOverFBInvitePanel> ("GameOverFBInvitePanel").Init (score);

			} else {

				ElvevoPanel.OpenPanel ("GameOverFBLoginPanel");

				ElvevoPanel.GetPanel<GameOverFBLoginPanel> ("GameOverFBLoginPanel").Init (score);
			}



		} else if (HZIncentivizedAd.IsAvailable () && GameStatic.videoGameOver.Check () && GameStatic.balloonManager.HasLockedBalloon () && GameStatic.balloonManager.GetNextFreeBalloonPrice () > GameStatic.jewelsCount.GetValue () && isFreemium) {

			ElvevoPanel.OpenPanel ("GameOverVideoPanel");

			ElvevoPanel.GetPanel<GameOverVideoPanel> ("GameOverVideoPanel").Init (score);
		} else {

			ElvevoPanel.OpenPanel ("GameOverBasicPanel");

			ElvevoPanel.GetPanel<GameOverBasicPanel> ("GameOverBasicPanel").Init (score);

		}
		SoundManager.PlayLoopTheme ("MenuTheme");

	}

}
