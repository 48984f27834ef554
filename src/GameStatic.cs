/*
 * Holds game-wide static state: named player values, the balloon catalogue, timers, and a
 * server-aligned clock with a daily seed. Initialize only records the callback. Update then waits
 * until the fourth frame of initializing before DoInitialization creates the values and the
 * balloon manager and reports success. Daily values use keys ending in RND_SEED, so each day gets
 * its own entries. BalloonManager reads the balloon lock flags stored per name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameStatic : MonoBehaviour, IInitializer {

	public static string CROSS_DOMAIN = "YOUR_COTC_DOMAIN";

	public static string storePageURL = "market://details?id=com.elvevo.airballoon";

	public static StringUserData lastPlayedBallon;
	public static IntUserData userBestScore;
	public static FloatUserData userBestPosition;
	public static IntUserData jewelsCount;
	public static BoolUserData hasFacebookLogin;
	public static BoolUserData displayTutoAtStart;

	public static IntUserData notificationDay1;
	public static IntUserData notificationDay2;
	public static IntUserData notificationDay3;
	public static IntUserData notificationDay4;
	public static IntUserData notificationDay5;

	public static IntUserData livesCount;
	public static StringUserData timeToWinLifes;

	public static ManagedProduct noAdsPurchase;

	public static IntUserData freeUnlockedBalloonCount;
	public static BalloonManager balloonManager;

	public static bool isPlaying = false;
	public static readonly int LIVES_AT_START = 15;
	public static readonly int LIVES_TO_WIN = 7;
	public static readonly double WAIT_FOR_LIVES = 4d;

	public static float SHOW_PLAY_BUTTON_DELAY = 2f;


	private int initializingCount;
	private Action<bool> successCallback;
	private string status = "waiting";

	public static readonly GTimer friendsScoreTimeout = new GTimer(3 * 60f, true);
	public static readonly GTimer reloadBanner        = new GTimer(4 * 60f, true);
	public static readonly GTimer interstitialDelay   = new GTimer(2 * 60f, true);
	public static readonly GTimer facebookGameOver    = new GTimer(2.5f * 60f, true);
	public static readonly GTimer videoGameOver       = new GTimer(1.5f * 60f, true);

	public static bool autoReplayAtStart = false;

	public static int RND_SEED = 0;

	public static DateTime SERVER_TIME = DateTime.Now;
	/// <summary>
	/// Set only by SetServerTime. While both are still default, Update computes default + (Now −
	/// default), which is simply DateTime.Now.
	/// </summary>
	private static DateTime originalServerTime;
	private static DateTime createdServerTime;

	/// <summary>
	/// On success the seed becomes the year's digits followed by the day-of-year digits, and the
	/// clock is re-anchored. On failure it returns false and leaves the seed and anchors unchanged.
	/// </summary>
	public static bool SetServerTime(string serverTimeString)
	{
		if(DateTime.TryParse(serverTimeString, out SERVER_TIME))
		{
			RND_SEED = int.Parse(SERVER_TIME.Year.ToString() + SERVER_TIME.DayOfYear.ToString());

			originalServerTime = SERVER_TIME;
			createdServerTime = DateTime.Now;
			return true;
		}
		return false;
	}

	void Update()
	{
		if(status == "initializing")
		{
			// Counts frames spent initializing. DoInitialization runs on the fourth frame, and
			// because it sets status to "success" the counting stops and it runs only once.
			initializingCount += 1;
			if(initializingCount == 4)
			{
				DoInitialization();
			}
		}

		var deltaTime = DateTime.Now.Subtract(createdServerTime);
		SERVER_TIME = originalServerTime.Add(deltaTime);
	}

	public void Initialize(Action<bool> success)
	{
		successCallback = success;
		status = "initializing";
	}


	public void DoInitialization()
	{
		noAdsPurchase = new ManagedProduct("com.elvevo.balloon.noads");

		lastPlayedBallon = new StringUserData("lastPlayedBallon", "balloon0");
		userBestScore = new IntUserData("userBestScore", 0);
		userBestPosition = new FloatUserData("userBestPosition", 0);
		jewelsCount = new IntUserData("jewelsCount", 0);
		hasFacebookLogin = new BoolUserData("hasFacebookLogin", false);
		displayTutoAtStart = new BoolUserData("displayTutoAtStart", true);

		livesCount = new IntUserData("livesCount", LIVES_AT_START);
		timeToWinLifes = new StringUserData("timeToWinLifes", string.Empty);

		notificationDay1 = new IntUserData("notificationDay1", 0);
		notificationDay2 = new IntUserData("notificationDay2", 0);
		notificationDay3 = new IntUserData("notificationDay3", 0);
		notificationDay4 = new IntUserData("notificationDay4", 0);
		notificationDay5 = new IntUserData("notificationDay5", 0);

		// Starts at 1, so the first price GetNextFreeBalloonPrice returns is priceList[1], which
		// is 25.
		freeUnlockedBalloonCount = new IntUserData("freeUnlockedBalloonCount", 1);

		// The list has 24 entries, one per balloon: BalloonManager creates balloon0 to balloon23
		// from it and reads the values as the price of the next free unlock.
		var priceList = new List<int> {
			0, 25, 25, 50, 50, 100, 125, 150, 200, 225, 250, 300, 325, 350, 400,
			425, 450, 500, 525, 550, 600, 625, 650, 700,
		};
		balloonManager = new BalloonManager(priceList);

		status = "success";
		successCallback(true);
	}

	/// <summary>
	/// The key is "bestScoreFor" plus the current RND_SEED, so the score starts again from 0 when
	/// the seed changes. RegisterData with a default of 0 runs first, and the fallback creates and
	/// registers the entry if the lookup still finds nothing.
	/// </summary>
	public static float GetDailyBestScore()
	{
		FloatUserData.RegisterData("bestScoreFor" + GameStatic.RND_SEED, 0);
		var data = FloatUserData.FindByName("bestScoreFor" + GameStatic.RND_SEED);
		if(data == null)
		{
			data = new FloatUserData("bestScoreFor" + GameStatic.RND_SEED, 0);
			data.Register();
		}
		return data.GetValue();
	}

	public static void SetDailyBestScore(float value)
	{
		FloatUserData.RegisterData("bestScoreFor" + GameStatic.RND_SEED, 0);
		var data = FloatUserData.FindByName("bestScoreFor" + GameStatic.RND_SEED);
		if(data == null)
		{
			data = new FloatUserData("bestScoreFor" + GameStatic.RND_SEED, 0);
			data.Register();
		}
		data.SetValue(value);
	}

	public string GetName()
	{
		return "GameStatic";
	}

	/// <summary>
	/// Keeps the day's highest value: a stored 5 followed by SetDailyCheckpoint(3) leaves 5.
	/// </summary>
	public static void SetDailyCheckpoint(float x)
	{
		FloatUserData.RegisterData("dailyCheckpoint" + GameStatic.RND_SEED, 0);
		var data = FloatUserData.FindByName("dailyCheckpoint" + GameStatic.RND_SEED);
		if(data.GetValue() < x)
		{
			data.SetValue(x);
		}
	}

	public static float GetDailyCheckpoint()
	{
		FloatUserData.RegisterData("dailyCheckpoint" + GameStatic.RND_SEED, 0);
		return FloatUserData.FindByName("dailyCheckpoint" + GameStatic.RND_SEED).GetValue();
	}

	public string GetStatus()
	{
		return status;
	}
}

/// <summary>
/// A single balloon, with a store product built from its name and a lock flag stored under name +
/// "_isLocked" that defaults to true.
/// </summary>
public class BalloonData {
	private ManagedProduct storeProduct;
	public String name = string.Empty;

	public BalloonData(string name)
	{
		this.name = name;
		storeProduct = new ManagedProduct("com.elvevo.balloon." + name);
	}

	public bool isLocked()
	{
		BoolUserData.RegisterData(this.name + "_isLocked", true);
		var data = BoolUserData.FindByName(this.name + "_isLocked");
		return data.GetValue();
	}

	public void Unlock()
	{
		BoolUserData.RegisterData(this.name + "_isLocked", true);
		var data = BoolUserData.FindByName(this.name + "_isLocked");
		data.SetValue(false);
	}

	/// <summary>
	/// The lock is cleared before callBack runs, so the callback already sees the balloon unlocked.
	/// A failed purchase leaves it locked.
	/// </summary>
	public void Purchase(Action <bool> callBack)
	{
		storeProduct.Purchase((bool success) =>
		    {
			if(success)
			{
				Unlock();
			}
			callBack(success);
		});
	}

	public string GetPrice()
	{
		return storeProduct.price;
	}
}

public class BalloonManager {
	private List<int> priceList;
	private List<BalloonData> balloons = new List<BalloonData>();

	/// <summary>
	/// Needs at least one price, because balloons[0] is unlocked here, matching the "balloon0"
	/// default of lastPlayedBallon.
	/// </summary>
	public BalloonManager(List<int> priceList)
	{
		this.priceList = priceList;
		for(int i=0; i<this.priceList.Count; ++i)
		{
			var balloonData = new BalloonData("balloon" + i);
			balloons.Add(balloonData);
		}

		balloons[0].Unlock();
	}

	/// <summary>
	/// Reads every stored flag on each call; nothing is cached.
	/// </summary>
	public int GetTotalUnlockedBalloonCount()
	{
		int count = 0;
		for(int i=0; i<this.balloons.Count; ++i)
		{
			if(!this.balloons[i].isLocked())
			{
				++count;
			}
		}
		return count;
	}

	public int GetTotalBalloonCount()
	{
		return this.balloons.Count;
	}

	public BalloonData GetBalloonDataAt(int index)
	{
		return this.balloons[index];
	}

	public bool HasLockedBalloon()
	{
		for(int i=0; i<this.balloons.Count; ++i)
		{
			if(this.balloons[i].isLocked())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns null when nothing is locked. Otherwise it picks among the locked balloons, using int
	/// Random.Range whose upper bound is exclusive so the index is 0 to count−1, then unlocks the
	/// pick and increments freeUnlockedBalloonCount.
	/// </summary>
	public BalloonData UnlockFreeBalloon()
	{
		if(!HasLockedBalloon())
		{
			return null;
		}

		var lockedBalloons = new List<BalloonData>();
		for(int i=0; i<this.balloons.Count; ++i)
		{
			if(this.balloons[i].isLocked())
			{
				lockedBalloons.Add(this.balloons[i]);
			}
		}

		var randomIndex = UnityEngine.Random.Range(0, lockedBalloons.Count);
		var freeBalloon = lockedBalloons[randomIndex];
		freeBalloon.Unlock();
		GameStatic.freeUnlockedBalloonCount.Inc(1);
		return freeBalloon;
	}

	/// <summary>
	/// Indexed by the free-unlock count: a count of 1 returns 25, and after four free unlocks the
	/// count is 5 and it returns 100.
	/// </summary>
	public int GetNextFreeBalloonPrice()
	{
		var unlockedCount = GameStatic.freeUnlockedBalloonCount.GetValue();
		// Once every balloon is unlocked for free the count is past the list, and the last price stays.
		return this.priceList[Mathf.Min(unlockedCount, this.priceList.Count - 1)];
	}
}
