/*
 * Plays whole runs through Engine input (taps, held and released touches, single frames and timed
 * waits) and checks what the player would see. Play starts a run, optionally fixing the platform,
 * FlyTo steers the balloon between two heights up to an x position, and Crash lets it sink until
 * play stops. Game-over panels and console text are read from the Engine.Show() dump. GameStatic
 * values such as lives, jewels and the day seed are shared statics. Tests that change them restore
 * them in finally, or, for the seed, in Dispose, which xUnit calls once per test.
 */
using System;
using System.Linq;
using Heyzap;
using UnityEngine;
using Xunit;

/// <summary>
/// Start-up and whole runs (jobs J1-J9, J31) played as a player would: taps, holding to climb,
/// letting go to sink onto a rock. The course is seeded by the day; where a test needs given
/// platforms it uses Map's own test switch before the course is built.
/// </summary>
public class RunTests : IDisposable
{
	/// <summary>
	/// -1 means StartNewDay was not called, so Dispose leaves the seed alone.
	/// </summary>
	int today = -1;

	// Starts the game, then makes the coming runs those of a day of the test's own (a seed no other
	// test uses: no checkpoint or best yet); Dispose puts the day back.
	void StartNewDay(int seed)
	{
		GameRun.Start();
		// Read after Start so the real day's seed is kept for Dispose.
		today = GameStatic.RND_SEED;
		GameStatic.RND_SEED = seed;
	}

	public void Dispose()
	{
		if (today >= 0)
		{
			GameStatic.RND_SEED = today;
		}
	}

	/// <summary>
	/// Looked up on every access, so a reloaded scene's new balloon is found.
	/// </summary>
	static GameObject Balloon { get { return GameObject.Find("Balloon"); } }
	static float X { get { return Balloon.transform.position.x; } }
	static float Y { get { return Balloon.transform.position.y; } }

	static string Text(string path)
	{
		return GameObject.Find(path).GetComponent<UnityEngine.UI.Text>().text;
	}

	static bool Open(string panel)
	{
		return GameRun.Panel<ElvevoPanel>(panel).currentStatus == ElvevoPanel.Status.Opened;
	}

	// The game-over panel open now, as "Canvas/GameOver...Panel".
	static string GameOverPanel()
	{
		string line = Engine.Show().Split('\n').FirstOrDefault(l => l.StartsWith("panel Canvas/GameOver"));
		// Substring(6) removes the leading "panel ", leaving the object path; the result is null
		// when no game-over panel is listed.
		return line == null ? null : line.Substring(6);
	}

	// Taps a play button (home or game over); platform >= 0 fixes the platforms before the course is built.
	static Map Play(string button = "Canvas/HomePanel/btnPlay", int platform = -1)
	{
		// Lives are refilled so the play button is never refused for lack of lives.
		GameStatic.livesCount.SetValue(15);
		Assert.True(Engine.Tap(button), button + "\n" + Engine.Show());
		// The first frame lets the tap create or reload the Map. The switches set next are then in
		// place when the following frame builds the course.
		Engine.Frame();
		Map map = GameObject.Find("Map").GetComponent<Map>();
		map.onlyTestPlatform = platform >= 0;
		map.testPlatformID = platform;
		Engine.Frame();
		Assert.True(GameStatic.isPlaying);
		return map;
	}

	// Flies on as a player keeps the balloon in view: holds when it is below low, lets go above high.
	static void FlyTo(float x, float low = -5, float high = 3)
	{
		// Capped at 3600 frames, a minute at 60 frames a second. Between low and high the last
		// hold or release stays in force, so the balloon swings inside the band.
		for (int f = 0; f < 60 * 60 && GameStatic.isPlaying && X < x; f++)
		{
			if (Y < low)
			{
				Engine.Hold();
			}
			if (Y > high)
			{
				Engine.Release();
			}
			Engine.Frame();
		}
		// Fails if the balloon crashed or the frame cap ran out, and reports where it stopped.
		Assert.True(GameStatic.isPlaying && X >= x, "stopped at " + X + "," + Y);
	}

	// Lets go until the balloon sinks onto a rock, then waits for the game-over choice.
	static void Crash(float settle = 4.5f)
	{
		Engine.Release();
		// Up to 600 frames for the balloon to come down. settle is the time left for the game-over
		// panel, and Crash(0) lets a caller watch the moments right after impact.
		for (int f = 0; f < 60 * 10 && GameStatic.isPlaying; f++)
		{
			Engine.Frame();
		}
		Assert.False(GameStatic.isPlaying);
		Engine.Wait(settle);
	}

	// The debug console's text (five quick clicks on its hidden button, then Open).
	static string DebugConsole()
	{
		// The clicks land one frame apart, so they count as quick; the sixth, at the same point,
		// presses Open, as the console test shows.
		for (int i = 0; i < 6; i++)
		{
			Engine.Click(20, 10);
			Engine.Frame();
		}
		// One more frame so the opened console is drawn before Show.
		Engine.Frame();
		return Engine.Show();
	}

	[Fact]
	public void StartUpRunsEachInitializerInTurnThenLoadsTheGameKeepingItself()
	{
		GameRun.Start();
		foreach (string kept in new[] { "Initializer", "CotcGameObject", "GAv4", "Map" })
		{
			Assert.NotNull(GameObject.Find(kept));
		}
		string[] names = { "GameStatic", "SoundManager", "Social", "Heyzap", "Notification", "In-app purchase" };
		string show = DebugConsole();
		string status = show.Split('\n').First(l => l.StartsWith("gui: GameStatic  -"));
		// Splitting on " | " and reversing puts the log in calling order, which the loop below
		// relies on.
		string log = string.Join(" | ", show.Split('\n').First(l => l.Contains("GameStatic initializing")).Split(" | ").Reverse());
		// at only moves forward, so each initializer must log "initializing" and then "succeed"
		// after the previous one, in the order of names.
		int at = 0;
		foreach (string name in names)
		{
			Assert.Contains(name + "  -  ", status);
			Assert.True(log.IndexOf(name + " initializing", at) >= at, log);
			at = log.IndexOf(name + " initializing", at);
			Assert.True(log.IndexOf(name + " succeed", at) > at, name);
			at = log.IndexOf(name + " succeed", at);
		}
		Assert.True(status.IndexOf("GameStatic") < status.IndexOf("SoundManager") && status.IndexOf("Notification") < status.IndexOf("In-app"));
		// Fails if any initializer is still shown as pending.
		Assert.DoesNotContain("initializing", status);
	}

	[Fact]
	public void HomeCountsDownTheServerDayAndPlaysInPlaceOrByReloadingButNotWithoutLives()
	{
		GameRun.Start();
		DateTime clock = GameStatic.SERVER_TIME;
		// Creation time is set to now so the elapsed server time is near zero and the shown
		// countdown depends on originalServerTime alone.
		GameRun.SetStatic(typeof(GameStatic), "createdServerTime", DateTime.Now);
		try
		{
			// At 22:30:00.5 on the server, 1:29:58 and a half are left to 23:59:59.
			GameRun.SetStatic(typeof(GameStatic), "originalServerTime", new DateTime(2024, 3, 5, 22, 30, 0, 500));
			Engine.Wait(0.1f);
			Assert.Equal("01:29:58", Text("Canvas/HomePanel/timerZone/timerField"));
		}
		finally
		{
			GameRun.SetStatic(typeof(GameStatic), "originalServerTime", clock);
		}
		// Over five seconds the basket sways up and down by 15.
		Transform basket = GameObject.Find("Canvas/HomePanel/nacelleContainer/nacelle").transform;
		// Start values lie outside the sway range, so the first frame replaces them.
		float low = 99, high = -99;
		for (int f = 0; f < 300; f++)
		{
			Engine.Frame();
			low = Math.Min(low, basket.localPosition.y);
			high = Math.Max(high, basket.localPosition.y);
		}
		Assert.True(low < -14.9f && low >= -15 && high > 14.9f && high <= 15, low + " " + high);

		Map home = GameObject.Find("Map").GetComponent<Map>();
		Assert.True(Engine.Tap("Canvas/HomePanel/touchZone"));
		Assert.True(GameStatic.isPlaying && Open("HUDPanel") && !Open("HomePanel"));
		// Tapping the touch zone starts play in the loaded scene, keeping the same Map.
		Assert.Same(home, GameObject.Find("Map").GetComponent<Map>());

		GameRun.Start();
		home = GameObject.Find("Map").GetComponent<Map>();
		Play();
		// The play button reloads instead, giving a new Map and removing the home and main panels.
		Assert.NotSame(home, GameObject.Find("Map").GetComponent<Map>());
		Assert.True(Open("HUDPanel") && GameObject.Find("Canvas/HomePanel") == null && GameObject.Find("Canvas/MainPanel") == null);
		try
		{
			// One life left, so the crash leaves none and going home shows NoLifePanel.
			GameStatic.livesCount.SetValue(1);
			Crash();
			Assert.True(Engine.Tap(GameOverPanel() + "/btnHome"));
			Engine.Wait(1);
			Assert.True(Open("NoLifePanel") && Open("HomePanel"));
		}
		finally
		{
			GameStatic.livesCount.SetValue(15);
			GameStatic.timeToWinLifes.SetValue(string.Empty);
		}
	}

	[Fact]
	public void ARunFollowsTheSeedTheBalloonClimbsAndSinksAndTheViewFollowsIt()
	{
		StartNewDay(104);
		Map map = Play();
		// Seed 104 lays platforms 1, 7, a checkpoint, 17, 3...: none that a steady flight must avoid.
		Assert.InRange(X - GameObject.Find("Map/PlatformStart/startPoint").transform.position.x, 0, 0.2f);
		string[] course = map.transform.Cast<Transform>().Select(t => t.name).Where(n => n.StartsWith("Platform")).ToArray();
		Assert.Equal(new[] { "PlatformStart", "Platform1", "Platform7" }, course);

		float y = Y;
		GameRun.Fly(2);
		Assert.True(Y > y, "holding climbs");
		y = Y;
		Engine.Wait(1);
		Assert.True(Y < y, "letting go sinks");
		Transform cam = Camera.main.transform;
		// The camera tracks camTarget exactly, and the sky layer moves with the camera to three
		// decimals.
		Assert.InRange(cam.position.x - Balloon.transform.Find("camTarget").position.x, -0.01f, 0.01f);
		Assert.Equal(cam.position.x, GameObject.Find("sky").transform.position.x, 3);
		// The distance field shows X truncated to an integer.
		Assert.Equal(((int)X).ToString(), Text("Canvas/HUDPanel/distanceField"));
		Assert.Equal(GameStatic.livesCount.GetValue().ToString(), Text("Canvas/HUDPanel/livesField"));

		// 50 past the start point (x 2), the sky is halfway from #8ecae6 to #ffd6a5: (198.5, 208, 197.5) / 255.
		FlyTo(52);
		Color sky = GameObject.Find("GameManager").GetComponent<GameManager>().skyMaterial.color;
		Assert.Equal(0.778f, sky.r, 0.005f);
		Assert.Equal(0.816f, sky.g, 0.005f);
		Assert.Equal(0.775f, sky.b, 0.005f);
		FlyTo(200);
		// By x 200 the map holds five pieces, platforms and the checkpoint together.
		Assert.Equal(5, map.transform.Cast<Transform>().Count(t => t.name.StartsWith("Platform") || t.name == "Checkpoint"));
	}

	[Fact]
	public void JewelsTouchedAreCountedUpToTheNextBalloonsPriceAndRemoved()
	{
		StartNewDay(201);
		int jewels = GameStatic.jewelsCount.GetValue(), price = GameStatic.balloonManager.GetNextFreeBalloonPrice();
		try
		{
			// One jewel short, so the first jewel reaches the price exactly.
			GameStatic.jewelsCount.SetValue(price - 1);
			Map map = Play(platform: 1);
			Transform first = map.transform.Find("Platform1");
			GameObject[] onIt = { first.Find("jewel0").gameObject, first.Find("jewel1").gameObject };
			// The -3.5 to -1.5 band keeps the balloon at the jewels' height.
			FlyTo(30, -3.5f, -1.5f);
			// Unity's == reports a destroyed object as null, so the first jewel is gone and the
			// second is still there.
			Assert.True(onIt[0] == null && onIt[1] != null);
			Assert.Equal(price, GameStatic.jewelsCount.GetValue());
			Engine.Frame();
			Assert.Equal(price.ToString(), Text("Canvas/HUDPanel/jewelField"));
			FlyTo(40, -3.5f, -1.5f);
			Assert.True(onIt[1] == null);
			// The second jewel is removed, but the count stays at the price.
			Assert.Equal(price, GameStatic.jewelsCount.GetValue());
		}
		finally
		{
			GameStatic.jewelsCount.SetValue(jewels);
		}
	}

	[Fact]
	public void ASecondRunOfTheDayStartsAtTheCheckpointFirstPassed()
	{
		StartNewDay(202);
		Map map = Play(platform: 0);
		FlyTo(60);
		// The last piece with a checkpoint; its particle stays off until the balloon passes it.
		Transform particle = map.transform.Cast<Transform>().Last(t => t.Find("checkpoint") != null).Find("checkpoint/particle");
		Assert.False(particle.gameObject.activeSelf);
		FlyTo(72);
		Assert.Equal(70f, GameStatic.GetDailyCheckpoint());
		Assert.True(particle.gameObject.activeSelf);
		Crash();

		map = Play(GameOverPanel() + "/btnPlay", 0);
		// The second run starts just before the checkpoint at 70.
		Assert.InRange(X, 68, 68.5f);
		FlyTo(75);
		// Passing the checkpoint again does not light its particle, and the recorded value stays
		// the same.
		Assert.False(map.transform.Find("Checkpoint/checkpoint/particle").gameObject.activeSelf);
		Assert.Equal(70f, GameStatic.GetDailyCheckpoint());
	}

	[Fact]
	public void WindHoldsTheBalloonBackActivatorsRaiseTheirPlatformRotorsTurn()
	{
		StartNewDay(203);
		float[] reach = new float[2];
		for (int i = 0; i < 2; i++)
		{
			// Run 0 is on platform 0, and every later run starts from the game-over panel on
			// platforms 4, 8 and 12.
			Play(i == 0 ? "Canvas/HomePanel/btnPlay" : GameOverPanel() + "/btnPlay", i * 4);
			Engine.Wait(0.8f);
			GameRun.Fly(1.8f);
			float inside = 0;
			for (int f = 0; f < 90; f++)
			{
				Engine.Frame();
				// Keeps the last force seen while x is between 28 and 32, so frames outside that
				// window do not overwrite it.
				inside = X > 28 && X < 32 ? Balloon.GetComponent<ConstantForce2D>().relativeForce.x : inside;
			}
			Assert.Equal(i == 0 ? 0.2f : -0.5f, inside);
			reach[i] = X;
			Crash();
		}
		// The -0.5 headwind on platform 4 must leave the balloon at least 0.3 short of run 0.
		Assert.True(reach[1] < reach[0] - 0.3f, reach[1] + " < " + reach[0]);

		Map map = Play(GameOverPanel() + "/btnPlay", 8);
		Transform mover = map.transform.Find("Platform8/mover");
		FlyTo(22);
		// The mover rests at -14 until the balloon reaches its activator.
		Assert.Equal(-14f, mover.position.y);
		FlyTo(25);
		float rise = mover.position.y;
		Engine.Wait(1);
		// Once raised, it climbs 2 in one second.
		Assert.Equal(rise + 2, mover.position.y, 3);
		Crash();

		map = Play(GameOverPanel() + "/btnPlay", 12);
		Transform rotor = map.transform.Find("Platform12/rotor");
		float turn = rotor.eulerAngles.z;
		Engine.Wait(0.5f);
		// About 100 degrees a second. Adding 360 before % 360 handles the wrap: 350 to 40 gives
		// (40-350+360)%360 = 50.
		Assert.InRange((rotor.eulerAngles.z - turn + 360) % 360, 48, 52);
	}

	[Fact]
	public void ACrashCostsALifeSavesTheDailyBestExplodesAndShowsTheChoice()
	{
		StartNewDay(204);
		Play(platform: 0);
		FlyTo(30);
		int lives = GameStatic.livesCount.GetValue();
		// No settle time, so the camera shake right after impact can still be measured.
		Crash(0);
		int score = (int)GameStatic.GetDailyBestScore();
		Assert.InRange(score, 30, 45);
		Assert.Equal(lives - 1, GameStatic.livesCount.GetValue());
		// The explosion is spawned at the crash point, whose truncated x equals the score.
		Assert.Equal(score, (int)GameObject.Find("Map/BalloonExplosion(Clone)").transform.position.x);
		// The camera shakes by up to 1, fading over a second, then rests at its height 0.
		float shake = 0;
		for (int f = 0; f < 30; f++)
		{
			Engine.Frame();
			shake = Math.Max(shake, Math.Abs(Camera.main.transform.position.y));
		}
		Assert.InRange(shake, 0.2f, 1);
		long posted = -1;
		// The score is posted to a per-seed leaderboard. The friend list is answered
		// asynchronously, hence the three-second wait before the check.
		elvevo.social.ClanOfTheCloudUtil.Gamer.Scores.Domain(GameStatic.CROSS_DOMAIN).ListFriendScores("leaderboard" + GameStatic.RND_SEED).Done(l => posted = l[0].Value);
		Engine.Wait(3);
		Assert.Equal(score, posted);
		Assert.InRange(Camera.main.transform.position.y, -0.02f, 0.02f);
		Assert.True(Open("MainPanel") && !Open("HUDPanel"));
	}

	[Fact]
	public void TheSeedsSkinDressesTheTerrainMountainsAndScrollsWithTheBalloon()
	{
		StartNewDay(208);
		Transform light = GameObject.Find("mountains/light").transform;
		float uv = GameObject.Find("terrain").GetComponent<Ferr2DT_PathTerrain>().uvOffset.x, l = light.localPosition.x;
		Engine.Wait(1);
		// Before play, neither the terrain nor the mountain layer scrolls.
		Assert.Equal(uv, GameObject.Find("terrain").GetComponent<Ferr2DT_PathTerrain>().uvOffset.x);
		Assert.Equal(l, light.localPosition.x);

		// Seed 208 draws skin 1 (new System.Random(208).Next(3)).
		Play();
		TerrainMaterialSwitcher look = Assert.Single(UnityEngine.Object.FindObjectsOfType<TerrainMaterialSwitcher>());
		Assert.Equal("border1", look.borderMaterial.mainTexture.name);
		Assert.Equal("fill1", look.fillMaterial.mainTexture.name);
		Assert.Equal(look.darkMountainColor, GameObject.Find("mountains/dark").GetComponent<SpriteRenderer>().color);
		Assert.Equal(look.lightMountainColor, GameObject.Find("mountains/light").GetComponent<SpriteRenderer>().color);

		// Let go, the balloon moves at 5 a second: the terrain scrolls 5/60 a frame, the light layer a tenth of it back.
		Engine.Wait(0.5f);
		// Looked up again after Play, since the run may have replaced these objects.
		light = GameObject.Find("mountains/light").transform;
		Ferr2DT_PathTerrain terrain = GameObject.Find("terrain").GetComponent<Ferr2DT_PathTerrain>();
		uv = terrain.uvOffset.x;
		l = light.localPosition.x;
		Engine.Frame();
		Assert.Equal(uv + 5f / 60, terrain.uvOffset.x, 4);
		Assert.Equal(l - 0.5f / 60, light.localPosition.x, 4);
	}

	[Fact]
	public void FiveQuickClicksOnTheHiddenButtonOpenTheDebugConsole()
	{
		GameRun.Start();
		PLog.Log("note for the console");
		// Clicks 1.1 s apart are too slow to count, so the console must stay closed.
		for (int i = 0; i < 5; i++)
		{
			Engine.Click(20, 10);
			Engine.Wait(1.1f);
		}
		Assert.DoesNotContain("gui: Open", Engine.Show());
		for (int i = 0; i < 5; i++)
		{
			Engine.Click(20, 10);
			Engine.Frame();
		}
		Engine.Frame();
		Assert.Contains("gui: Open\n", Engine.Show());
		// Logged notes stay hidden until Open is pressed; the next click shows them with Close,
		// and the one after hides them.
		Assert.DoesNotContain("note for the console", Engine.Show());
		Engine.Click(20, 10);
		Engine.Wait(0.1f);
		Assert.Contains("gui: Close\n", Engine.Show());
		Assert.Contains("note for the console", Engine.Show());
		Engine.Click(20, 10);
		Engine.Wait(0.1f);
		Assert.DoesNotContain("note for the console", Engine.Show());
		Assert.Contains("gui: Open\n", Engine.Show());
	}

	[Fact]
	public void ThemesAndEffectsPlayByName()
	{
		GameRun.Start();
		AudioSource music = GameObject.Find("Initializer").GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop);
		Assert.Equal("MenuTheme", music.clip.name);
		Play(platform: 0);
		Assert.Equal("GameTheme", music.clip.name);
		Crash(0);
		// The explosion sound plays on a child AudioSource of the music object.
		Assert.Contains(music.transform.Cast<Transform>(), s => s.GetComponent<AudioSource>().clip.name == "Explosion" && s.GetComponent<AudioSource>().isPlaying);
		Engine.Wait(3.5f);
		Assert.Equal("MenuTheme", music.clip.name);
	}

	[Fact]
	public void TheGameOverChoiceGoesHighscoreFacebookVideoBasicAfterAnAdWhenTimersAllow()
	{
		StartNewDay(205);
		// A huge daily best keeps the highscore panel out until the score is reset at the end.
		GameStatic.SetDailyBestScore(100000);
		int ads = HZInterstitialAd.ShownCount, jewels = GameStatic.jewelsCount.GetValue();
		try
		{
			GameStatic.jewelsCount.SetValue(0);
			// The 150 s wait lets the timers expire, so the next crash shows an interstitial ad
			// and the first choice.
			Engine.Wait(150);
			Play(platform: 0);
			Crash();
			Assert.Equal(ads + 1, HZInterstitialAd.ShownCount);
			Assert.Equal("Canvas/GameOverFBLoginPanel", GameOverPanel());
			// Logging in to Facebook here changes what later game-over panels offer.
			Assert.True(Engine.Tap("Canvas/MainPanel/grid/btnFacebook"));
			Engine.Wait(1);
			string[] next = { "Canvas/GameOverVideoPanel", "Canvas/GameOverBasicPanel" };
			foreach (string panel in next)
			{
				Play(GameOverPanel() + "/btnPlay", 0);
				Crash();
				Assert.Equal(panel, GameOverPanel());
			}
			// Crashes soon after the first one show no further ad.
			Assert.Equal(ads + 1, HZInterstitialAd.ShownCount);

			// With no-ads bought, a crash after a fresh 150 s wait still shows no ad and offers
			// the Facebook invite.
			GameStatic.noAdsPurchase.ForcePurchase();
			Engine.Wait(150);
			Play(GameOverPanel() + "/btnPlay", 0);
			Crash();
			Assert.Equal("Canvas/GameOverFBInvitePanel", GameOverPanel());
			Assert.Equal(ads + 1, HZInterstitialAd.ShownCount);

			GameStatic.SetDailyBestScore(0);
			Play(GameOverPanel() + "/btnPlay", 0);
			Crash();
			// After the reset, a crash at 10 sets the best to 10 but still shows the video choice.
			// Beating it at 20 brings the highscore panel.
			Assert.Equal(10, (int)GameStatic.GetDailyBestScore());
			Assert.Equal("Canvas/GameOverVideoPanel", GameOverPanel());
			Play(GameOverPanel() + "/btnPlay", 0);
			FlyTo(20);
			Crash();
			Assert.Equal("Canvas/GameOverHighScorePanel", GameOverPanel());
		}
		finally
		{
			GameStatic.jewelsCount.SetValue(jewels);
			// Undoes ForcePurchase through its "purchased_" + id flag.
			PlayerPrefs.SetInt("purchased_" + GameStatic.noAdsPurchase.GetID(), 0);
		}
	}

	[Fact]
	public void TheTutorialClosesAfterUnbrokenHoldingAndStopsShowingAfterARunPast20()
	{
		StartNewDay(206);
		bool tuto = GameStatic.displayTutoAtStart.GetValue();
		try
		{
			GameStatic.displayTutoAtStart.SetValue(true);
			Play(platform: 0);
			Assert.True(Open("TutoPanel"));
			Crash();
			// A short run leaves the tutorial flag set.
			Assert.True(GameStatic.displayTutoAtStart.GetValue());

			Play(GameOverPanel() + "/btnPlay", 0);
			Assert.True(Open("TutoPanel"));
			// Two 0.6 s holds split by 0.1 s do not close the tutorial, because the hold must be
			// unbroken.
			GameRun.Fly(0.6f);
			Engine.Wait(0.1f);
			GameRun.Fly(0.6f);
			Assert.True(Open("TutoPanel"));
			Engine.Hold();
			Engine.Wait(0.75f);
			// One unbroken hold closes it somewhere between 0.75 s and 0.85 s.
			Assert.True(Open("TutoPanel"));
			Engine.Wait(0.1f);
			Assert.False(Open("TutoPanel"));
			FlyTo(25);
			Crash();
			// A run past 20 clears the flag, so the next run starts without the tutorial.
			Assert.False(GameStatic.displayTutoAtStart.GetValue());
			Play(GameOverPanel() + "/btnPlay", 0);
			Assert.False(Open("TutoPanel"));
		}
		finally
		{
			GameStatic.displayTutoAtStart.SetValue(tuto);
		}
	}
}
