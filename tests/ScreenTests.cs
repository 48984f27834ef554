/*
 * Drives the game from its start screen through Engine: Begin stores a lives count and starts the
 * game, then tests tap canvas paths, hold and release, step frames, and assert on panel state,
 * saved values and calls recorded by the billing, ad, URL, sign-in and notification types. The
 * helpers resolve a path to a panel and a child, poll a condition frame by frame with Until, and
 * end a run with Fall by raising the daily best beyond the balloon's reach. Which game-over panel
 * opens depends on time since startup, so tests that need one wait with WaitTill first. Tests that
 * change saved locks, jewels, purchases or the server clock put them back in finally blocks so
 * later tests see the same data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Heyzap;
using Prime31;
using SmartLocalization;
using tweeny;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The screens (J10-J18, J32), reached by play from the start: taps, holds, releases and waits.
/// </summary>
public class ScreenTests
{
	/// <summary>
	/// The panels Over polls for; Array.Find returns the first Opened one in this order, so the
	/// order only matters if two were open at once.
	/// </summary>
	static readonly string[] overs = { "GameOverBasicPanel", "GameOverHighScorePanel", "GameOverFBInvitePanel", "GameOverFBLoginPanel", "GameOverVideoPanel" };
	/// <summary>
	/// Product id sent to billing and, with "purchased_" in front, the PlayerPrefs key that marks
	/// it owned.
	/// </summary>
	const string noAds = "com.elvevo.balloon.noads";
	// The free balloons' prices, in the order they unlock.
	static readonly int[] prices = { 0, 25, 25, 50, 50, 100, 125 };

	// Starts the game for a player who has the given lives left.
	static void Begin(int lives = 15, bool signInFails = false)
	{
		// Written before GameRun.Start so the starting game reads this count.
		PlayerPrefs.SetInt("livesCount", lives);
		GameRun.Start(signInFails);
	}

	// A panel or a path under it, e.g. "StorePanel/btnBack".
	static Transform T(string path)
	{
		// A count of 2 keeps everything after the first slash whole:
		// "StorePanel/balloonMask/balloonGrid/pick" gives the panel "StorePanel" and the child
		// path "balloonMask/balloonGrid/pick", which Transform.Find walks in one call.
		string[] p = path.Split(new[] { '/' }, 2);
		Transform panel = ElvevoPanel.GetGameObject(p[0]).transform;
		return p.Length == 1 ? panel : panel.Find(p[1]);
	}

	static string Txt(string path) => T(path).GetComponent<Text>().text;
	static bool On(string path) => T(path).gameObject.activeInHierarchy;
	/// <summary>
	/// Both tests are needed: a panel playing its close tween is still active in the hierarchy but
	/// already reports Closed.
	/// </summary>
	static bool Opened(string panel) => On(panel) && T(panel).GetComponent<ElvevoPanel>().currentStatus == ElvevoPanel.Status.Opened;
	/// <summary>
	/// Tap reports whether the tap landed; callers wrap it in Until to retry while a button is
	/// hidden or input is blocked by a tween.
	/// </summary>
	static bool Tap(string path) => Engine.Tap("Canvas/" + path);
	/// <summary>
	/// Looked up on every read because buying or choosing a balloon replaces the Balloon object.
	/// </summary>
	static float X => GameObject.Find("Balloon").transform.position.x;
	static int Jewels => GameStatic.jewelsCount.GetValue();
	static int Price => GameStatic.balloonManager.GetNextFreeBalloonPrice();
	static string JewelsLeft(int n) => "Jewels to your next free balloon: " + n;

	/// <summary>
	/// Checks once before stepping, so a condition already true costs no frame; otherwise it allows
	/// seconds × 60 frames, e.g. 2 s gives at most 120 frames. On failure the message carries
	/// Engine.Show() so the screen state can be read.
	/// </summary>
	static void Until(Func<bool> done, float seconds, string what)
	{
		bool ok = done();
		for (int i = 0; i < seconds * 60 && !ok; i++)
		{
			Engine.Frame();
			ok = done();
		}
		Assert.True(ok, what + "\n" + Engine.Show());
	}

	static string Over()
	{
		string open = null;
		// The lambda assigns open as it tests, carrying the found panel name out of the closure;
		// 40 s allows up to 2400 frames for the fall.
		Until(() => (open = Array.Find(overs, Opened)) != null, 40, "a game-over panel");
		return open;
	}

	// Starts a run from the home screen unless one is on, and lets the balloon fall onto the rocks
	// on a day whose best it cannot beat; returns the game-over panel that opens.
	static string Fall()
	{
		// && binds tighter than ||: with a run already on nothing is tapped, otherwise the touch
		// zone is tapped only once HomePanel is open, retrying until the tap lands.
		Until(() => GameStatic.isPlaying || Opened("HomePanel") && Tap("HomePanel/touchZone"), 2, "a run");
		// Math.Max never lowers a best already out of reach: with X at 12 and a best of 20 the
		// best becomes 42, with a best of 80 it stays 80.
		GameStatic.SetDailyBestScore(Math.Max(GameStatic.GetDailyBestScore(), X + 30));
		return Over();
	}

	static void Replay(string panel)
	{
		// Up to 3 s because a game-over panel's play button appears after a delay, about 1.2 s on
		// the basic panel.
		Until(() => Tap(panel + "/btnPlay"), 3, "replay");
		Until(() => GameStatic.isPlaying, 1, "replayed run");
	}

	static void WaitTill(float realTime)
	{
		// No upper bound and no assertion: a time already passed returns at once, a later one
		// steps frames until real time reaches it.
		while (Time.realtimeSinceStartup < realTime)
		{
			Engine.Frame();
		}
	}

	static List<string> Locked()
	{
		BalloonManager m = GameStatic.balloonManager;
		// Names of all locked balloons, in index order, read through the balloon manager rather
		// than the UI.
		return Enumerable.Range(0, m.GetTotalBalloonCount()).Select(m.GetBalloonDataAt).Where(b => b.isLocked()).Select(b => b.name).ToList();
	}

	// The free balloon paid on the given panel: jewels back to 0, one locked balloon unlocked and in use.
	static void AssertFreeBalloon(string panel, List<string> lockedBefore, int freeBefore)
	{
		// The balloon now in use must be one that was locked before and is not now; the
		// PlayerPrefs default of 1 makes a missing lock key fail the check.
		string got = GameStatic.lastPlayedBallon.GetValue();
		Assert.Contains(got, lockedBefore);
		Assert.DoesNotContain(got, Locked());
		Assert.Equal(0, PlayerPrefs.GetInt(got + "_isLocked", 1));
		Assert.Equal(0, Jewels);
		Assert.Equal(freeBefore + 1, GameStatic.freeUnlockedBalloonCount.GetValue());
		Assert.True(On(panel + "/newFreeBalloonElement"));
		Assert.Equal(got, T(panel + "/newFreeBalloonElement/balloonContainer/Image").GetComponent<Image>().sprite.name);
		// Jewels are back to 0, so the label shows the whole next price: with freeBefore at 2 it
		// reads prices[3], 50.
		Assert.Equal(JewelsLeft(prices[freeBefore + 1]), Txt(panel + "/jewelElement/jewelLeftField"));
	}

	[Fact]
	public void BasicGameOverShowsTheRunReplaysPaysAFreeBalloonAndGoesHome()
	{
		Begin();
		Fall();
		string p = "GameOverBasicPanel/scoreElement/";
		// The field shows a whole number, so it is allowed within 1 of the balloon's x.
		Assert.InRange(int.Parse(Txt(p + "scoreField")), X - 1, X + 1);
		// The best is cut to int to match the field's text inside its rich-text color tag.
		Assert.Equal("BEST: <color=#ffffff>" + (int)GameStatic.GetDailyBestScore() + "</color>", Txt(p + "bestScoreField"));
		// The label shows what is still missing, the price minus the jewels held.
		Assert.Equal(JewelsLeft(Price - Jewels), Txt("GameOverBasicPanel/jewelElement/jewelLeftField"));
		Assert.False(On("GameOverBasicPanel/newFreeBalloonElement"));
		// The play button is still hidden 1.1 s after the panel opens and shown by 1.3 s.
		Engine.Wait(1.1f);
		Assert.False(On("GameOverBasicPanel/btnPlay"));
		Engine.Wait(0.2f);
		Assert.True(On("GameOverBasicPanel/btnPlay"));
		Replay("GameOverBasicPanel");
		Assert.True(Opened("HUDPanel"));

		// Jewels gathered earlier (this course has none to pick up) at the price when the run ends
		// pay for a free balloon.
		List<string> locked = Locked();
		int free = GameStatic.freeUnlockedBalloonCount.GetValue();
		// Exactly the price, so the run's end pays the balloon and leaves 0 jewels.
		GameStatic.jewelsCount.SetValue(Price);
		Fall();
		AssertFreeBalloon("GameOverBasicPanel", locked, free);

		// Paying the last locked balloon puts the free count past the price list; the panel still fills in.
		locked = Locked();
		string inUse = GameStatic.lastPlayedBallon.GetValue();
		free = GameStatic.freeUnlockedBalloonCount.GetValue();
		try
		{
			// Unlocks every locked balloon but the first, so locked[0] is the only one the free
			// grant can pick, as checked below.
			locked.Skip(1).ToList().ForEach(n => BoolUserData.FindByName(n + "_isLocked").SetValue(false));
			GameStatic.freeUnlockedBalloonCount.SetValue(23);
			GameStatic.jewelsCount.SetValue(700);
			Replay("GameOverBasicPanel");
			Fall();
			Assert.Equal(locked[0], GameStatic.lastPlayedBallon.GetValue());
			// With the free count set to 23 and 700 jewels, the label is expected to read 700.
			Assert.Equal(JewelsLeft(700), Txt("GameOverBasicPanel/jewelElement/jewelLeftField"));
		}
		finally
		{
			// Re-locks the whole list, locked[0] included, and restores the count and the balloon
			// in use, so later tests find the same lock set.
			locked.ForEach(n => BoolUserData.FindByName(n + "_isLocked").SetValue(true));
			GameStatic.freeUnlockedBalloonCount.SetValue(free);
			GameStatic.lastPlayedBallon.SetValue(inUse);
		}

		// Retried for up to 1 s in case the home button is not yet reachable.
		Until(() => Tap("GameOverBasicPanel/btnHome"), 1, "home");
		Until(() => Opened("HomePanel"), 1, "home screen");
		Assert.False(GameStatic.isPlaying);
		Assert.False(On("HUDPanel"));
	}

	[Fact]
	public void HighscoreGameOverFollowsANewDailyBestAndRates()
	{
		Begin();
		// At least 10 so the flight target is a real distance even on a day with no best yet.
		float best = Math.Max(GameStatic.GetDailyBestScore(), 10);
		Assert.True(Tap("HomePanel/touchZone"));
		// Holding keeps the balloon flying until its x passes the best by 1; the 120 s limit
		// allows up to 7200 frames.
		Engine.Hold();
		Until(() => X > best + 1, 120, "past the daily best");
		Engine.Release();
		Over();
		int score = int.Parse(Txt("GameOverHighScorePanel/scoreElement/highscore/scoreField"));
		Assert.True(score > best);
		// The new score becomes the day's best, compared after the same int cast the field uses.
		Assert.Equal(score, (int)GameStatic.GetDailyBestScore());
		Until(() => Tap("GameOverHighScorePanel/rateElement/background"), 2, "rate");
		// Engine.OpenedUrls records every URL the game asked to open.
		Assert.Contains(GameStatic.storePageURL, Engine.OpenedUrls);
	}

	[Fact]
	public void VideoGameOverPaysFifteenJewelsOnceAndAFreeBalloonAtThePrice()
	{
		Begin();
		// Past 91 s so the video game-over is due; next marks 95 s on, 5 s beyond the video's 90 s
		// interval.
		WaitTill(91);
		float next = Time.realtimeSinceStartup + 95;
		// Jewels gathered earlier (this course has none to pick up): 20 short of the price.
		GameStatic.jewelsCount.SetValue(Price - 20);
		Fall();
		// Price − 20 jewels held, so 20 are missing.
		Assert.Equal(JewelsLeft(20), Txt("GameOverVideoPanel/jewelElement/jewelLeftField"));
		int shown = HZIncentivizedAd.ShownCount;
		Until(() => Tap("GameOverVideoPanel/videoElement/background"), 1, "video");
		Assert.Equal(shown + 1, HZIncentivizedAd.ShownCount);
		// One shown ad pays 15: price − 20 + 15 = price − 5, leaving 5 missing on the label.
		Assert.Equal(Price - 5, Jewels);
		Assert.Equal(JewelsLeft(5), Txt("GameOverVideoPanel/jewelElement/jewelLeftField"));
		// A frame later no loading panel is left over from the ad.
		Engine.Frame();
		Assert.False(On("LoadingPanel"));
		// The tap still lands, but the unchanged count and jewels show the reward is paid once per
		// panel.
		Assert.True(Tap("GameOverVideoPanel/videoElement/background"));
		Assert.Equal(shown + 1, HZIncentivizedAd.ShownCount);
		Assert.Equal(Price - 5, Jewels);

		// The Facebook timer (150 s) has the next game over; the video's, 90 s on, the one after:
		// that video reaches the price.
		WaitTill(151);
		Replay("GameOverVideoPanel");
		// The panel name is kept so the next replay taps the button on whichever panel opened.
		string over = Fall();
		WaitTill(next);
		Replay(over);
		List<string> locked = Locked();
		int free = GameStatic.freeUnlockedBalloonCount.GetValue();
		// Jewels are still price − 5, so the video's 15 reach the price and AssertFreeBalloon
		// checks the grant.
		Fall();
		Until(() => Tap("GameOverVideoPanel/videoElement/background"), 1, "video");
		AssertFreeBalloon("GameOverVideoPanel", locked, free);
	}

	[Fact]
	public void FacebookGameOverAsksToLogInThenInvitesOnceLinked()
	{
		Begin();
		// Past 151 s the first game over is the login panel.
		WaitTill(151);
		Fall();
		Assert.Equal(JewelsLeft(Price - Jewels), Txt("GameOverFBLoginPanel/jewelElement/jewelLeftField"));
		// Tapping while not linked shows the loading panel, which then closes without any invite
		// being recorded.
		int invites = SignInStandIn.Invites.Count;
		Until(() => Tap("GameOverFBLoginPanel/facebookElement/background"), 1, "facebook");
		Assert.True(Opened("LoadingPanel"));
		Until(() => !Opened("LoadingPanel"), 1, "invite answered");
		Assert.Equal(invites, SignInStandIn.Invites.Count);

		// Linked through the menu, the next Facebook game over invites.
		Until(() => Tap("MainPanel/grid/btnFacebook"), 2, "menu facebook");
		Engine.Wait(1);
		// Another 151 s makes the timer due again for the next game over.
		WaitTill(Time.realtimeSinceStartup + 151);
		Replay("GameOverFBLoginPanel");
		Fall();
		Assert.Contains("BEST: ", Txt("GameOverFBInvitePanel/scoreElement/bestScoreField"));
		Until(() => Tap("GameOverFBInvitePanel/facebookElement/background"), 1, "invite");
		Until(() => SignInStandIn.Invites.Count == invites + 1, 1, "invite sent");
	}

	[Fact]
	public void GameOverPanelSetScoreShowsTheScoreAndTweensItsElementsIn()
	{
		Begin();
		// Opening GameOverPanel directly by name lets SetScore be called without a run ending.
		ElvevoPanel.OpenPanel("GameOverPanel");
		Transform score = T("GameOverPanel/scoreElement"), play = T("GameOverPanel/btnPlay");
		Vector3 scoreAt = score.localPosition, playAt = play.localPosition;
		ElvevoPanel.GetPanel<GameOverPanel>("GameOverPanel").SetScore(42);
		Assert.Contains("scoreElement/scoreField: SCORE: 42", Engine.Show());
		// SetScore moves the elements to (0,700,0) at once, then tweens them back.
		Assert.Equal(new Vector3(0, 700, 0), score.localPosition);
		Engine.Wait(0.85f);
		// At 0.85 s the score is between start and rest while the play button has not yet moved,
		// so its tween starts later.
		Assert.InRange(score.localPosition.y, scoreAt.y + 1, scoreAt.y + 699);
		Assert.Equal(new Vector3(0, 700, 0), play.localPosition);
		Engine.Wait(0.6f);
		// By 1.45 s in total both are back where they started.
		Assert.Equal(scoreAt, score.localPosition);
		Assert.Equal(playAt, play.localPosition);
		Assert.True(Tap("GameOverPanel/btnPlay"));
		Until(() => GameStatic.isPlaying, 1, "replayed run");
	}

	[Fact]
	public void LivesRunOutAndComeBackAfterTheWaitOrAVideo()
	{
		Begin(lives: 2);
		string stamp = GameStatic.timeToWinLifes.GetValue();
		string over = Fall();
		// The lives timestamp is left unchanged while lives remain.
		Assert.Equal(stamp, GameStatic.timeToWinLifes.GetValue());
		Replay(over);
		over = Fall();
		Assert.Equal(0, GameStatic.livesCount.GetValue());
		double ahead = (DateTime.Parse(GameStatic.timeToWinLifes.GetValue()) - GameStatic.SERVER_TIME).TotalMinutes;
		// After the last life the lives time lies just under 4 minutes ahead of server time, the
		// 0.1 allowing for time spent since.
		Assert.InRange(ahead, 3.9, 4);

		// Replay now opens the no-life panel, counting down, with the lives notification waiting.
		Until(() => Tap(over + "/btnPlay"), 3, "replay");
		Assert.True(Opened("NoLifePanel"));
		Assert.False(GameStatic.isPlaying);
		Engine.Frame();
		// mm:ss counting down from 03 or 04 minutes.
		Assert.Matches("^0[34]:[0-5][0-9]$", Txt("NoLifePanel/waitContainer/countdownField"));
		// Paused so secondsFromNow is read near the 240 s the 4 minutes give, within 235 to 242.
		Engine.Pause(true);
		NotificationItem item = NotificationList.Load("air-balloon-notifications").notifications.Single(n => n.id == "livesNotif");
		AndroidNotificationConfiguration notif = EtceteraAndroid.Scheduled[item.androidNotifID];
		Assert.Equal("Your lives are back", notif.title);
		Assert.Equal("You have 7 lives again. Time to fly!", notif.subtitle);
		Assert.InRange(notif.secondsFromNow, 235, 242);
		Engine.Pause(false);

		// Four minutes on (the server clock follows the wall clock), the lives are back.
		DateTime clock = (DateTime)typeof(GameStatic).GetField("originalServerTime", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		try
		{
			GameRun.SetStatic(typeof(GameStatic), "originalServerTime", clock.AddMinutes(4));
			Until(() => Opened("WinLifePanel"), 1, "lives back");
		}
		finally
		{
			GameRun.SetStatic(typeof(GameStatic), "originalServerTime", clock);
		}
		Assert.Equal(7, GameStatic.livesCount.GetValue());
		Engine.Frame();
		Assert.Contains("container/lifeField: +7", Engine.Show());
		Assert.False(Opened("NoLifePanel"));
		// The panel stays open at least 1.2 s and closes itself within 1 s after that.
		Engine.Wait(1.2f);
		Assert.True(Opened("WinLifePanel"));
		Until(() => !On("WinLifePanel"), 1, "win-life panel closed");

		// Out of lives again, a video brings them back only when one is watched.
		GameStatic.livesCount.SetValue(1);
		Replay(over);
		over = Fall();
		Until(() => Tap(over + "/btnPlay"), 3, "replay");
		// With no ad ready the video button does nothing; Fetch makes one ready, and the next tap
		// grants 7 lives at once.
		HZIncentivizedAd.Ready = false;
		Until(() => Tap("NoLifePanel/waitContainer/btnVideo"), 1, "no video");
		HZIncentivizedAd.Fetch();
		Assert.Equal(0, GameStatic.livesCount.GetValue());
		Assert.True(Opened("NoLifePanel"));
		Assert.True(Tap("NoLifePanel/waitContainer/btnVideo"));
		Assert.True(Opened("WinLifePanel"));
		Assert.Equal(7, GameStatic.livesCount.GetValue());
	}

	[Fact]
	public void StoreShowsEveryBalloonBuysThroughBillingAndSwapsTheBalloonInUse()
	{
		// A day with no checkpoint passed yet: the run starts on the start platform.
		Begin();
		// The second Begin starts the game again so it reads the cleared checkpoint.
		FloatUserData.FindByName("dailyCheckpoint" + GameStatic.RND_SEED).SetValue(0);
		Begin();
		string inUse = GameStatic.lastPlayedBallon.GetValue();
		Assert.True(Tap("MainPanel/grid/btnBalloons"));
		Engine.Frame();
		List<Transform> grid = T("StorePanel/balloonMask/balloonGrid").Cast<Transform>().ToList();
		// 24 balloons in the store grid.
		Assert.Equal(24, grid.Count);
		BalloonButton pick = null;
		for (int i = 0; i < grid.Count; i++)
		{
			BalloonButton b = grid[i].GetComponent<BalloonButton>();
			BalloonData d = b.GetBalloonData();
			// The balloon in use outranks locked; only locked buttons show a price field.
			BalloonButton.ButtonStatus want = d.name == inUse ? BalloonButton.ButtonStatus.Using : d.isLocked() ? BalloonButton.ButtonStatus.Locked : BalloonButton.ButtonStatus.Unlocked;
			Assert.Equal(want, b.GetCurrentStatus());
			Assert.Equal(want == BalloonButton.ButtonStatus.Locked, b.transform.Find("priceField").gameObject.activeSelf);
			// pick ends as the last locked button in grid order.
			pick = want == BalloonButton.ButtonStatus.Locked ? b : pick;
		}
		Assert.Equal("$0.99", pick.transform.Find("priceField").GetComponent<Text>().text);
		// The characters after the first seven of the name are parsed as the grid position of the
		// balloon in use, whose button must not be clickable.
		Assert.False(grid[int.Parse(inUse.Substring(7))].GetComponent<Button>().interactable);

		// Billing answers unpaid: the balloon stays locked.
		pick.name = "pick";
		// The billing product id is built from the balloon's name.
		string id = "com.elvevo.balloon." + pick.GetBalloonData().name;
		Assert.True(Tap("StorePanel/balloonMask/balloonGrid/pick"));
		Assert.Equal(id, IAP.PurchaseRequests.Last());
		Assert.True(pick.GetBalloonData().isLocked());
		Assert.True(Opened("StorePanel"));

		// Paid, it unlocks, becomes the balloon in use and replaces the one on the course.
		GameObject balloon = GameObject.Find("Balloon");
		// From here billing reports purchases paid; finally turns this off, drops ownership and
		// re-locks the balloon.
		IAP.PurchasesSucceed = true;
		try
		{
			Assert.True(Tap("StorePanel/balloonMask/balloonGrid/pick"));
			Assert.Equal(BalloonButton.ButtonStatus.Using, pick.GetCurrentStatus());
			Assert.Equal(pick.GetBalloonData().name, GameStatic.lastPlayedBallon.GetValue());
			Engine.Frame();
			Assert.False(On("StorePanel"));
			Assert.NotSame(balloon, GameObject.Find("Balloon"));

			// Choosing the earlier one, now unlocked, swaps back; back closes the store.
			Assert.True(Tap("MainPanel/grid/btnBalloons"));
			Engine.Frame();
			grid[int.Parse(inUse.Substring(7))].name = "old";
			Assert.True(Tap("StorePanel/balloonMask/balloonGrid/old"));
			Assert.Equal(inUse, GameStatic.lastPlayedBallon.GetValue());
			// Swapping back makes pick a plain unlocked balloon.
			Assert.Equal(BalloonButton.ButtonStatus.Unlocked, pick.GetCurrentStatus());
			Engine.Frame();
			Assert.True(Tap("MainPanel/grid/btnBalloons"));
			Engine.Frame();
			Assert.True(Tap("StorePanel/btnBack"));
			Engine.Frame();
			Assert.False(On("StorePanel"));

			// After a flight past the start platform, from the game-over menu, it still swaps.
			Assert.True(Tap("HomePanel/touchZone"));
			Engine.Hold();
			// Past x 100 the balloon has left the start platform.
			Until(() => X > 100, 30, "a long flight");
			Engine.Release();
			Over();
			Until(() => Tap("MainPanel/grid/btnBalloons"), 2, "store");
			Engine.Frame();
			balloon = GameObject.Find("Balloon");
			Assert.True(Tap("StorePanel/balloonMask/balloonGrid/pick"));
			Assert.Equal(pick.GetBalloonData().name, GameStatic.lastPlayedBallon.GetValue());
			Engine.Frame();
			Assert.False(On("StorePanel"));
			Assert.NotSame(balloon, GameObject.Find("Balloon"));
		}
		finally
		{
			IAP.PurchasesSucceed = false;
			IAP.Owned.Remove(id);
			BoolUserData.FindByName(pick.GetBalloonData().name + "_isLocked").SetValue(true);
			GameStatic.lastPlayedBallon.SetValue(inUse);
		}
	}

	[Fact]
	public void OptionsKeepTheSoundOpenAddressesRestoreAndBuyNoAds()
	{
		Begin();
		bool sound = SoundManager.IsUsingSound();
		Assert.True(Tap("MainPanel/grid/btnOption"));
		Engine.Wait(0.25f);
		Assert.True(Tap("OptionPanel/popup/grid/btnSound"));
		// The toggle flips the setting and sets the listener volume to 0 or 1 to match.
		Assert.Equal(!sound, SoundManager.IsUsingSound());
		Assert.Equal(sound ? 0 : 1, AudioListener.volume);
		Begin();
		// After a restart the volume and the toggle still show the changed setting.
		Assert.Equal(sound ? 0 : 1, AudioListener.volume);
		Assert.True(Tap("MainPanel/grid/btnOption"));
		Engine.Wait(0.25f);
		Assert.Equal(!sound, T("OptionPanel/popup/grid/btnSound").GetComponent<Toggle>().isOn);
		Assert.True(Tap("OptionPanel/popup/grid/btnSound"));
		// Tapping again puts back the setting the test found.
		Assert.Equal(sound, SoundManager.IsUsingSound());

		Assert.True(Tap("OptionPanel/popup/grid/btnRate"));
		Assert.True(Tap("OptionPanel/popup/logo"));
		// URLs are recorded in the order the two taps opened them.
		Assert.Equal(new[] { GameStatic.storePageURL, "http://www.elvevo-studio.example/" }, Engine.OpenedUrls);

		// Billing answers unpaid: no-ads stays on offer and the banner stays.
		Assert.True(Tap("OptionPanel/popup/grid/btnNoAds"));
		Assert.Equal(noAds, IAP.PurchaseRequests.Last());
		Assert.True(On("OptionPanel/popup/grid/btnNoAds"));
		Assert.True(HZBannerAd.Showing);
		Engine.Frame();
		Assert.False(On("LoadingPanel"));

		// Restore marks no-ads owned when billing says so: the next start has no banner, no button.
		IAP.Owned.Add(noAds);
		try
		{
			Assert.True(Tap("OptionPanel/popup/grid/btnRestorePurchase"));
			Assert.Equal(1, PlayerPrefs.GetInt("purchased_" + noAds));
			// Hidden first so the next check shows only whether the new start put a banner up.
			HZBannerAd.Hide();
			Begin();
			Assert.False(HZBannerAd.Showing);
			Assert.True(Tap("MainPanel/grid/btnOption"));
			Engine.Frame();
			Assert.False(On("OptionPanel/popup/grid/btnNoAds"));
		}
		finally
		{
			IAP.Owned.Remove(noAds);
			PlayerPrefs.SetInt("purchased_" + noAds, 0);
		}
	}

	[Fact]
	public void EscapeTogglesTheQuitPromptNoClosesItYesQuits()
	{
		Begin();
		// The prompt is the content panel; QuitPanel itself is not checked.
		Func<bool> prompt = () => On("QuitPanel/quitContentPanel");
		Assert.False(prompt());
		Engine.Key(KeyCode.Escape);
		Engine.Frame();
		// Escape opens the prompt, Escape again closes it.
		Assert.Contains("quitContentPanel/btnYes: Yes", Engine.Show());
		Engine.Key(KeyCode.Escape);
		Engine.Frame();
		Assert.False(prompt());
		Engine.Key(KeyCode.Escape);
		Engine.Frame();
		Assert.True(Tap("QuitPanel/quitContentPanel/btnNo"));
		Assert.False(prompt());
		// No closes the prompt without asking to quit; Yes sets QuitRequested.
		Assert.False(Engine.QuitRequested);
		Engine.Key(KeyCode.Escape);
		Engine.Frame();
		Assert.True(Tap("QuitPanel/quitContentPanel/btnYes"));
		Assert.True(Engine.QuitRequested);
	}

	[Fact]
	public void MenuButtonsShowTheAchievementsAndTheLeaderboard()
	{
		Begin();
		Assert.True(Tap("MainPanel/grid/btnAchievements"));
		Assert.True(Tap("MainPanel/grid/btnLeaderboard"));
		// The sign-in type records each shown UI call in tap order.
		Assert.Equal(new[] { "achievements", "leaderboard YOUR_LEADERBOARD_ID" }, SignInStandIn.ShownUI);
	}

	[Fact]
	public void PanelsOpenAndCloseByNameWithTheirTweensAndBlockInputMeanwhile()
	{
		Begin();
		ElvevoPanel options = T("OptionPanel").GetComponent<ElvevoPanel>();
		Transform popup = T("OptionPanel/popup");
		Assert.True(Tap("MainPanel/grid/btnOption"));
		// The status is Opened at once though the popup's scale tween lasts about 0.2 s.
		Assert.Equal(ElvevoPanel.Status.Opened, options.currentStatus);
		Engine.Wait(0.1f);
		Assert.InRange(popup.localScale.x, 0.1f, 0.9f);
		// Taps are refused while the tween runs.
		Assert.False(Tap("OptionPanel/popup/btnClose"));
		Engine.Wait(0.12f);
		Assert.Equal(Vector3.one, popup.localScale);
		Assert.True(Tap("OptionPanel/popup/btnClose"));
		// Closing reports Closed at once; the panel stays active until its outro ends, then is
		// deactivated.
		Assert.Equal(ElvevoPanel.Status.Closed, options.currentStatus);
		Engine.Wait(0.1f);
		Assert.True(On("OptionPanel"));
		Assert.InRange(popup.localScale.x, 0.1f, 0.9f);
		Engine.Wait(0.12f);
		Assert.False(On("OptionPanel"));

		// Opened again while its outro still runs, it stays open.
		Assert.True(Tap("MainPanel/grid/btnOption"));
		Engine.Wait(0.3f);
		Assert.True(Tap("OptionPanel/popup/btnClose"));
		Engine.Wait(0.1f);
		// Reopened 0.1 s into its outro, the panel is still open once the intro ends.
		Assert.True(Tap("MainPanel/grid/btnOption"));
		Engine.Wait(0.3f);
		Assert.True(Opened("OptionPanel"));

		PanelManager.HidePanel("HomePanel");
		Assert.False(On("HomePanel"));
		PanelManager.ShowPanel("HomePanel");
		Assert.True(On("HomePanel"));
		Assert.NotNull(PanelManager.GetPanel<HomePanel>("HomePanel"));
		// An unknown panel name gives null rather than throwing.
		Assert.Null(PanelManager.GetPanel<HomePanel>("NoSuchPanel"));
	}

	[Fact]
	public void TweenyRunsStepsInOrderWithEasingsRestartsAndDropsTheQueueWhenDone()
	{
		Engine.Start("TweenyTest");
		Engine.Frame();
		List<string> log = new List<string>();
		int restarts = 0;
		// Init runs once, the 0.5 s tween logs t each frame, the delay holds 0.5 s, then the event
		// restarts the queue on its first call only.
		Tweeny.Create(() => log.Add("init")).Tween(0.5f, t => log.Add("t" + t)).Delay(0.5f).Event(q =>
		{
			log.Add("event");
			if (restarts++ == 0)
			{
				q.Restart();
			}
		}).Begin();
		Tweeny manager = UnityEngine.Object.FindObjectOfType<Tweeny>();
		var queues = (System.Collections.IList)typeof(Tweeny).GetField("queues", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(manager);
		int count = queues.Count;
		Engine.Wait(0.75f);
		Assert.Equal("init", log[0]);
		Assert.Equal("t1", log.Last());
		// At 0.75 s: "init" plus 30 tween frames ending at t1 make 31 entries, and the delay is
		// still running.
		Assert.Equal(31, log.Count);
		Engine.Wait(1.5f);
		Assert.Equal(new[] { "t1", "event", "t1", "event" }, log.Where(s => s == "event" || s == "t1"));
		// After the restart plays the tween and event again, the finished queue is removed from
		// the private queues list.
		Assert.Equal(count - 1, queues.Count);

		// Values equal to 1 − cos(π/4) and sin(π/4), checked to 3 decimals.
		Assert.Equal(0.2929f, Tweeny.EaseIn(0.5f), 3);
		Assert.Equal(0.7071f, Tweeny.EaseOut(0.5f), 3);
		Assert.Equal(0f, Tweeny.BounceIn(0f), 4);
		Assert.Equal(0.75f, Tweeny.BounceIn(0.545454f), 4);
		Assert.Equal(1f, Tweeny.BounceIn(1f), 4);
		Assert.Equal(1f, Tweeny.BounceOut(1f), 4);
	}

	[Fact]
	public void LocalizedTextShowsItsKeyAndFollowsTheLanguage()
	{
		Begin();
		// The title is shown with its localized English text.
		Assert.Contains("timerZone/title: A new course is waiting", Engine.Show());
		GameRun.InTwoLanguages(() =>
		{
			LanguageManager.Instance.ChangeLanguage("zz");
			Assert.Equal("Un nouveau parcours", Txt("HomePanel/timerZone/title"));
		});
		Assert.Equal("A new course is waiting", Txt("HomePanel/timerZone/title"));
	}

	[Fact]
	public void TweenyTestSceneLoopsTheSphereThroughItsTweens()
	{
		Engine.Start("TweenyTest");
		Transform sphere = GameObject.Find("Sphere").transform;
		List<Vector3> at = new List<Vector3>();
		// 16 s at 60 frames per second, one position per frame.
		for (int i = 0; i < 60 * 16; i++)
		{
			Engine.Frame();
			at.Add(sphere.position);
		}
		// Near v at some frame (all: every frame) between from and to seconds.
		Func<float, float, Vector3, bool, bool> near = (from, to, v, all) =>
		{
			// Seconds become frame indices: from 3.1 to 4.9 skips 186 frames and takes about the
			// next 108.
			IEnumerable<Vector3> span = at.Skip((int)(from * 60)).Take((int)((to - from) * 60));
			return all ? span.All(p => (p - v).magnitude < 0.01f) : span.Any(p => (p - v).magnitude < 0.01f);
		};
		// One loop: a 3 s bounce to (5,0,0), 2 s still, 1 s to (0,-5,0), 1 s back to 0.
		for (float loop = 0; loop < 14; loop += 7.08f)
		{
			// Halfway through the bounce the x lies strictly between start and end.
			Assert.InRange(at[(int)((loop + 1.5f) * 60)].x, 0.5f, 4.9f);
			Assert.True(near(loop + 3.1f, loop + 4.9f, new Vector3(5, 0, 0), true));
			Assert.True(near(loop + 5.9f, loop + 6.1f, new Vector3(0, -5, 0), false));
			Assert.True(near(loop + 6.9f, loop + 7.2f, Vector3.zero, false));
		}
	}
}
