/*
 * Drives the game's store, ad and notification behaviour through the Engine and GameRun harness,
 * while the static switches on IAP (Prices, Owned, BillingSupported, Answering, PurchasesSucceed)
 * decide what billing reports. Tests that touch PlayerPrefs keys read the old value first and
 * write it back at the end, so the next test sees the same store state. Timing is checked in real
 * time, either from the scene-load moment via GameLoadedAt or with a Stopwatch, and WaitReal keeps
 * frames running while thread-pool timers fire.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Heyzap;
using Prime31;
using SmartLocalization;
using UnityEngine;
using elvevo.pPromize;
using Xunit;
using LibIap = elvevo.inAppPurchase.InAppPurchase;
using LibManaged = elvevo.inAppPurchase.ManagedProduct;
using LibConsumable = elvevo.inAppPurchase.ConsumableProduct;

/// <summary>
/// J26-J30: in-app purchases (both libraries), PPromize, ads and local notifications.
/// Billing hooks (IAP.*) are put back in finally blocks.
/// </summary>
public class PurchaseAdsNotificationTests
{
	/// <summary>
	/// PlayerPrefs flag that is 1 once the no-ads item counts as bought; purchase flags elsewhere
	/// follow the same "purchased_" + id pattern.
	/// </summary>
	const string NoAdsKey = "purchased_com.elvevo.balloon.noads";
	/// <summary>
	/// PlayerPrefs key under which NotificationList is loaded and saved.
	/// </summary>
	const string NotifKey = "air-balloon-notifications";

	static InAppPurchase Iap()
	{
		// Takes the first InAppPurchase in the scene; if there is none, the caller's GetStatus
		// call throws.
		return UnityEngine.Object.FindObjectOfType<InAppPurchase>();
	}

	// Time.realtimeSinceStartup when the game scene was loaded.
	static float GameLoadedAt()
	{
		// Example: 5.5 s real time now minus 2.5 s since the level loaded gives 3.0, the load
		// moment, which stays the same for the whole scene.
		return Time.realtimeSinceStartup - Time.timeSinceLevelLoad;
	}

	// PPromize timers fire on thread-pool threads: frames keep running while we wait, in real time, bounded.
	static bool WaitReal(Func<bool> done, double seconds)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		// Each pass runs one game frame and then sleeps 10 ms, so both Unity-side callbacks and
		// pool-thread timers make progress.
		while (!done() && DateTime.UtcNow < end)
		{
			Engine.Frame();
			Thread.Sleep(10);
		}
		// Rechecked after the loop because the condition may turn true on the pass where the
		// deadline ran out.
		return done();
	}

	static void Tap(string path)
	{
		// The failure message appends the Engine.Show() scene dump, so a missed tap shows what was
		// on screen.
		Assert.True(Engine.Tap(path), path + "\n" + Engine.Show());
		Engine.Wait(1);
	}

	[Fact]
	public void StartUpFillsPricesFromBillingAndMarksOwnedItemsPurchased()
	{
		// The flag is forced to 0 so that a 1 at the end can only come from start-up reading
		// IAP.Owned.
		int noAdsBefore = PlayerPrefs.GetInt(NoAdsKey, 0);
		PlayerPrefs.SetInt(NoAdsKey, 0);
		IAP.Prices["com.elvevo.balloon.balloon3"] = "$2.49";
		IAP.Owned.Add("com.elvevo.balloon.noads");
		try
		{
			GameRun.Start();
			Assert.Equal("success", Iap().GetStatus());
			Assert.Equal("$2.49", GameStatic.balloonManager.GetBalloonDataAt(3).GetPrice());
			// Balloon 4 has no entry in IAP.Prices, so it keeps the default price.
			Assert.Equal(IAP.DefaultPrice, GameStatic.balloonManager.GetBalloonDataAt(4).GetPrice());
			Assert.Equal(1, PlayerPrefs.GetInt(NoAdsKey, 0));
		}
		finally
		{
			IAP.Prices.Remove("com.elvevo.balloon.balloon3");
			IAP.Owned.Remove("com.elvevo.balloon.noads");
			PlayerPrefs.SetInt(NoAdsKey, noAdsBefore);
		}
	}

	[Fact]
	public void StartUpGoesOnAfterOneSecondWhenBillingIsSilentAndAtOnceWhenUnsupported()
	{
		try
		{
			IAP.BillingSupported = false;
			GameRun.Start();
			Assert.Equal("success", Iap().GetStatus());
			// Unsupported billing lets start-up go on at once with the price left empty.
			Assert.Equal("", GameStatic.balloonManager.GetBalloonDataAt(1).GetPrice());
			float unsupportedAt = GameLoadedAt();

			IAP.BillingSupported = true;
			IAP.Answering = false;
			GameRun.Start();
			Assert.Equal("fail / timeout", Iap().GetStatus());
			Assert.Equal("", GameStatic.balloonManager.GetBalloonDataAt(1).GetPrice());
			// The time between the two scene loads includes the second start-up's wait for a
			// silent billing, which must be about one second.
			Assert.InRange(GameLoadedAt() - unsupportedAt, 0.9f, 1.2f);
		}
		finally
		{
			IAP.Answering = true;
			IAP.BillingSupported = true;
		}
	}

	[Fact]
	public void PaidNoAdsRemovesTheBannerAndItsButtonAndConsumablesPayOnlyWhenBillingSaysSo()
	{
		int noAdsBefore = PlayerPrefs.GetInt(NoAdsKey, 0);
		// IntersectWith in finally drops whatever the test added to Owned. Example: {a} before and
		// {a, noads} after gives {a} again.
		HashSet<string> ownedBefore = new HashSet<string>(IAP.Owned);
		GameRun.Start();
		try
		{
			IAP.PurchasesSucceed = true;
			Tap("Canvas/MainPanel/grid/btnOption");
			Assert.True(HZBannerAd.Showing);
			Tap("Canvas/OptionPanel/popup/grid/btnNoAds");
			Assert.False(HZBannerAd.Showing);
			// GameObject.Find skips inactive objects, so the button is reached through
			// transform.Find under the popup.
			Assert.False(GameObject.Find("Canvas/OptionPanel/popup").transform.Find("grid/btnNoAds").gameObject.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt(NoAdsKey, 0));

			// Consumables: paid and consumed (no longer owned), or unpaid.
			ConsumableProduct jewels = new ConsumableProduct("com.elvevo.balloon.jewelpack");
			bool paid = false;
			// The callback runs before Purchase returns, because paid is asserted straight after.
			jewels.Purchase(ok => paid = ok);
			Assert.True(paid);
			Assert.DoesNotContain(jewels.GetID(), IAP.Owned);
			IAP.PurchasesSucceed = false;
			// paid is still true from the first purchase, so false here proves the callback ran
			// with a failure.
			jewels.Purchase(ok => paid = ok);
			Assert.False(paid);
		}
		finally
		{
			IAP.PurchasesSucceed = false;
			IAP.Owned.IntersectWith(ownedBefore);
			PlayerPrefs.SetInt(NoAdsKey, noAdsBefore);
		}
	}

	[Fact]
	public void SecondLibraryRetriesAfterAFailureThenRestoresAndPurchasesThroughPromises()
	{
		GameRun.Start();
		// The static product list is cleared before the test builds its own products.
		LibIap.products = null;
		LibManaged managed = new LibManaged("test.managed");
		LibConsumable consumable = new LibConsumable("test.consumable");
		LibManaged restored = new LibManaged("test.restored");
		IAP.Prices[managed.GetID()] = "$1.99";
		try
		{
			// Billing reports no support: the failure triggers a retry, which gets the products.
			IAP.BillingSupported = false;
			LibIap iap = new GameObject("iap").AddComponent<LibIap>();
			bool started = false;
			iap.Initialize(ok => started = ok);
			Assert.True(started);
			Assert.Equal("success", iap.GetStatus());
			Assert.Equal("$1.99", managed.price);

			object failed = null, bought = null, used = null;
			// The handlers are attached after the promise has already failed, and they still run,
			// because PPromize keeps its result.
			managed.Purchase().OnFail(e => failed = e).OnSuccess(r => bought = r);
			Assert.Contains("not paid", (string)failed);
			Assert.Null(bought);
			Assert.False(managed.IsPurchased());

			IAP.PurchasesSucceed = true;
			managed.Purchase().OnSuccess(r => bought = r);
			// On success the promise yields the product object itself.
			Assert.Same(managed, bought);
			Assert.True(managed.IsPurchased());
			LibIap.inapPurchaseImpl.PurchaseConsumable(consumable).OnSuccess(r => used = r);
			Assert.NotNull(used);
			Assert.DoesNotContain(consumable.GetID(), IAP.Owned);

			// iOS: products on Initialize, Restore marks what billing says is owned.
			IAP.Owned.Add(restored.GetID());
			LibIap.inapPurchaseImpl = new elvevo.inAppPurchase.IOSAppPurchase();
			// The price changes before the second Initialize, so $2.99 shows that the iOS path
			// fetches prices again.
			IAP.Prices[managed.GetID()] = "$2.99";
			bool ready = false;
			LibIap.inapPurchaseImpl.Initialize().OnSuccess(r => ready = true);
			Assert.True(ready);
			Assert.Equal("$2.99", managed.price);
			// Being listed in Owned does not mark the product until Restore runs.
			Assert.False(restored.IsPurchased());
			LibIap.Restore();
			Assert.True(restored.IsPurchased());
		}
		finally
		{
			IAP.BillingSupported = true;
			IAP.PurchasesSucceed = false;
			IAP.Prices.Remove(managed.GetID());
			IAP.Owned.Remove(managed.GetID());
			IAP.Owned.Remove(restored.GetID());
			// Purchases are stored under "purchased_" + id, so these flags are zeroed as well as
			// Owned.
			PlayerPrefs.SetInt("purchased_test.managed", 0);
			PlayerPrefs.SetInt("purchased_test.restored", 0);
		}
	}

	[Fact]
	public void SecondLibraryRetriesAfterFifteenSecondsThenEveryFiveUntilBillingAnswers()
	{
		GameRun.Start();
		LibIap.products = null;
		LibManaged managed = new LibManaged("test.timeout");
		IAP.Prices[managed.GetID()] = "$3.49";
		LibIap iap = new GameObject("iap").AddComponent<LibIap>();
		try
		{
			IAP.Answering = false;
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			iap.Initialize(ok => { });
			// Initialize returns at once while billing stays silent.
			Assert.Equal("waiting", iap.GetStatus());
			Assert.True(WaitReal(() => iap.GetStatus() == "retrying", 20), iap.GetStatus());
			// The first retry comes about 15 s after Initialize.
			Assert.InRange(clock.Elapsed.TotalSeconds, 14.5, 17);
			Assert.Equal("", managed.price);

			IAP.Answering = true;
			Assert.True(WaitReal(() => iap.GetStatus() == "success", 10), iap.GetStatus());
			// Billing answers at the next retry, about 5 s after the first one, near 20 s in
			// total.
			Assert.InRange(clock.Elapsed.TotalSeconds, 19.5, 22.5);
			Assert.Equal("$3.49", managed.price);
			Assert.True(LibIap.producsAvailable);
		}
		finally
		{
			IAP.Answering = true;
			WaitReal(() => iap.GetStatus() == "success", 10);
			IAP.Prices.Remove(managed.GetID());
		}
	}

	[Fact]
	public void PromisesHoldResultsAnswerOnceAndTimeOut()
	{
		GameRun.Start();
		ConcurrentQueue<string> log = new ConcurrentQueue<string>();
		// Timer callbacks log from pool threads, hence the concurrent queue.
		Engine.OnLog = log.Enqueue;
		try
		{
			List<object> got = new List<object>();
			PPromize held = new PPromize();
			held.Success(42);
			held.OnSuccess(got.Add);
			// The second Success is ignored: got keeps only 42.
			held.Success(43);
			Assert.Equal(new object[] { 42 }, got);
			PPromize failing = new PPromize();
			failing.Fail("no");
			failing.OnFail(got.Add);
			Assert.Equal(new object[] { 42, "no" }, got);

			object timedOut = null;
			bool answeredTimedOut = false;
			// The never-answered promise times out after 0.2 s, and the handler receives that same
			// promise.
			PPromize slow = new PPromize().OnTimeout(0.2, p => timedOut = p).StartTimeout();
			// Success arrives before 0.2 s, so this timeout handler must not run.
			PPromize answered = new PPromize().OnTimeout(0.2, p => answeredTimedOut = true).StartTimeout().OnSuccess(r => { });
			answered.Success(1);

			new GameObject("timeouts").AddComponent<TestTimeout>();
			Assert.True(WaitReal(() => log.Count(l => l.StartsWith("is timeouted")) == 6, 10), string.Join("\n", log));
			Assert.Same(slow, timedOut);
			Assert.False(answeredTimedOut);
			// Substring(13) drops "is timeouted " (12 letters plus a space), leaving the delay.
			// The delays are sorted as text, which works for one-digit values.
			string[] delays = log.Where(l => l.StartsWith("is timeouted")).Select(l => l.Substring(13)).OrderBy(d => d).ToArray();
			Assert.Equal(new[] { "1", "2", "3", "4", "7", "7" }, delays);
		}
		finally
		{
			Engine.OnLog = null;
		}
	}

	[Fact]
	public void BannerShowsAtStartHidesInTheStoreAndComesBack()
	{
		// Cleared first, so a true value after Start proves that start-up showed the banner.
		HZBannerAd.Showing = false;
		GameRun.Start();
		Assert.True(HZBannerAd.Showing);
		Tap("Canvas/MainPanel/grid/btnBalloons");
		Assert.False(HZBannerAd.Showing);
		Tap("Canvas/StorePanel/btnBack");
		Assert.True(HZBannerAd.Showing);
	}

	[Fact]
	public void DailyNotificationsAreScheduledWhileAwayAndCancelledOnReturn()
	{
		NotificationList before = NotificationList.Load(NotifKey);
		// An entry 60 s in the past must be removed by start-up.
		before.AddNotification("past", "t", "b", -60);
		before.Save(NotifKey);
		GameRun.Start();

		List<NotificationItem> days = Days();
		Assert.DoesNotContain(NotificationList.Load(NotifKey).notifications, n => n.id == "past");
		Assert.Equal(5, days.Count);
		LanguageManager lm = LanguageManager.Instance;
		// Both sides are sorted, because bodies are matched to days in no fixed order.
		Assert.Equal(Enumerable.Range(0, 5).Select(i => lm.GetTextValue("dailyNotif" + i)).OrderBy(b => b), days.Select(d => d.body).OrderBy(b => b));
		// An ID of 0 means nothing is scheduled on Android while the game is in front.
		Assert.All(days, d => Assert.Equal(0, d.androidNotifID));

		Engine.Pause(true);
		days = Days();
		for (int i = 0; i < 5; i++)
		{
			AndroidNotificationConfiguration config = EtceteraAndroid.Scheduled[days[i].androidNotifID];
			// Day i+1 is due at (i+1)*86400 s, up to 60 s early. For i=0 that is 86340 to 86400.
			Assert.InRange(config.secondsFromNow, (i + 1) * 86400L - 60, (i + 1) * 86400L);
			Assert.Equal(lm.GetTextValue("dailyNotifTitle"), config.title);
			Assert.Equal(days[i].body, config.subtitle);
		}

		Engine.Pause(false);
		// Resuming cancels every scheduled day and resets the stored IDs.
		Assert.All(days, d => Assert.False(EtceteraAndroid.Scheduled.ContainsKey(d.androidNotifID)));
		Assert.All(Days(), d => Assert.Equal(0, d.androidNotifID));

		Engine.Quit();
		// Quitting schedules the days again.
		Assert.All(Days(), d => Assert.True(EtceteraAndroid.Scheduled.ContainsKey(d.androidNotifID)));
	}

	static List<NotificationItem> Days()
	{
		return NotificationList.Load(NotifKey).notifications.Where(n => n.id.StartsWith("notif_day")).OrderBy(n => n.id).ToList();
	}
}
