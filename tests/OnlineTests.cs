using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using CotcSdk;
using elvevo.chain;
using elvevo.social;
using Facebook.Unity;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

public class OnlineTests : IDisposable
{
	static readonly string Cross = GameStatic.CROSS_DOMAIN;
	// A PNG header of a 32x48 picture: enough for Texture2D.LoadImage to read its size.
	static readonly byte[] png = { 0x89, 0x50, 0x4E, 0x47, 13, 10, 26, 10, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 32, 0, 0, 0, 48 };
	/// <summary>
	/// Kept so Dispose can stop each loop Events starts; xUnit builds a new instance per test, so
	/// only this test's loops are here.
	/// </summary>
	readonly List<DomainEventLoop> loops = new List<DomainEventLoop>();

	// Puts back the settings and hooks the tests change.
	public void Dispose()
	{
		Environment.SetEnvironmentVariable("SOCIAL_PLAYER", null);
		Environment.SetEnvironmentVariable("SOCIAL_SIGNIN_FAIL", null);
		SignInStandIn.Friends.Clear();
		SignInStandIn.FacebookFriends.Clear();
		Engine.OnLog = null;
		loops.ForEach(l => l.Stop());
	}

	static string Unique(string prefix)
	{
		// The prefix plus the first 8 hex digits of a new GUID; the server data file is shared by
		// every test in the run, so fresh ids keep tests from meeting each other's gamers.
		return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
	}

	static void SetPlayer(string player, bool fails = false)
	{
		Environment.SetEnvironmentVariable("SOCIAL_PLAYER", player);
		Environment.SetEnvironmentVariable("SOCIAL_SIGNIN_FAIL", fails ? "1" : null);
	}

	// Starts as a player never seen: the saved server session is dropped first.
	static void StartAs(string player, bool signInFails = false)
	{
		PlayerPrefs.SetString("cotc_gamerId", "");
		SetPlayer(player);
		// GameRun.Start sets SOCIAL_SIGNIN_FAIL again from its own argument, so signInFails, not
		// what SetPlayer wrote, decides whether sign-in fails.
		GameRun.Start(signInFails);
	}

	// The stand-in server answers at once, so a request's promise is settled when made.
	static T Get<T>(Promise<T> promise)
	{
		T result = default(T);
		Exception error = null;
		// A rejection is stored by Catch and rethrown unchanged, so Assert.Throws sees the
		// server's own exception type; a promise still pending here would give default(T) with no
		// error.
		promise.Catch(e => error = e).Done(r => result = r);
		if (error != null)
		{
			throw error;
		}
		return result;
	}

	static Gamer Gamer(string networkId, LoginNetwork network = LoginNetwork.GooglePlayGames)
	{
		// Logs in on the cloud server directly, bypassing the game, with a fixed token; tests use
		// it to make friend gamers from fresh ids.
		return Get(ClanOfTheCloudUtil.Cloud.Login(network, networkId, "token"));
	}

	static void MakeFriends(Gamer gamer, string domain, string playGamesId)
	{
		// The gamer reports one Play Games friend whose id and name are both playGamesId, in the
		// given domain.
		var friends = new List<SocialNetworkFriend> { new SocialNetworkFriend(playGamesId, "", "", playGamesId) };
		Get(gamer.Community.Domain(domain).ListNetworkFriends(LoginNetwork.GooglePlayGames, friends, true));
	}

	// Events that reach the gamer in this domain (the game's CotcGameObject polls the loop each frame).
	List<Bundle> Events(Gamer gamer, string domain)
	{
		var got = new List<Bundle>();
		// The list fills as events arrive, so callers read it only after Engine.Wait has let
		// frames run.
		DomainEventLoop loop = gamer.StartEventLoop(domain);
		loop.ReceivedEvent += (l, e) => got.Add(e.Message);
		loops.Add(loop);
		return got;
	}

	static List<string> FriendIds(Gamer gamer, string domain)
	{
		return Get(gamer.Community.Domain(domain).ListFriends()).ConvertAll(f => f.GamerId);
	}

	// Today's best and checkpoint back to none, so the next run starts at the start point and its crash is a new best.
	static void FreshDay()
	{
		GameStatic.SetDailyBestScore(0);
		GameStatic.GetDailyCheckpoint();
		// The record name ends with today's seed, so seed 123 gives dailyCheckpoint123; its value
		// goes back to 0.
		FloatUserData.FindByName("dailyCheckpoint" + GameStatic.RND_SEED).SetValue(0);
	}

	static bool FacebookButtonShows(string child)
	{
		return GameObject.Find("Canvas/MainPanel/grid/btnFacebook").transform.Find(child).gameObject.activeSelf;
	}

	[Fact]
	public void SocialLoginChainIsCutWhenSignInFailsThenLogsInANewPlayerWithFriendsAndResumes()
	{
		string me = Unique("me"), palId = Unique("pal");
		// Even with sign-in failing, the start reaches the game scene and sets the server time and
		// the day's seed without a login.
		StartAs(me, signInFails: true);
		Assert.Equal(SocialInitializer.PrimaryStatus.canceled, SocialInitializer.primaryStatus);
		Assert.False(ClanOfTheCloudUtil.isLogged);
		DateTime now = DateTime.UtcNow;
		Assert.True((now - GameStatic.SERVER_TIME).Duration() < TimeSpan.FromMinutes(1));
		// The seed is the year with the day of year appended unpadded, so the ninth day gives the
		// year's digits followed by 9.
		Assert.Equal(int.Parse(now.Year + "" + now.DayOfYear), GameStatic.RND_SEED);

		// pal exists and listens in the cross domain before me ever logs in, so the notice of me's
		// first login is caught.
		Gamer pal = Gamer(palId);
		List<Bundle> palEvents = Events(pal, Cross);
		SetPlayer(me);
		SignInStandIn.Friends.Add((palId, "Pal"));
		// With sign-in now working, tapping the Facebook button connects the platform, logs me in
		// and saves the gamer id in PlayerPrefs.
		Assert.True(Engine.Tap("Canvas/MainPanel/grid/btnFacebook"));
		Engine.Wait(1);
		Assert.Equal(SocialInitializer.PrimaryStatus.connected, SocialInitializer.primaryStatus);
		string id = ClanOfTheCloudUtil.Gamer.GamerId;
		Assert.Equal(id, PlayerPrefs.GetString("cotc_gamerId"));
		Assert.Equal(me, (string)ClanOfTheCloudUtil.GamerProfile["displayName"]);
		// Because pal was on me's friend list, pal now has me as a friend and got exactly one
		// event from me.
		Assert.Equal(new[] { id }, FriendIds(pal, Cross));
		Assert.Equal(id, (string)Assert.Single(palEvents)["from"]);
		Assert.True(Get(ClanOfTheCloudUtil.Gamer.Properties.Domain(Cross).GetKey("isUser")).GetBool("isUser"));

		// The next start resumes the saved session, whoever signs in on the device, and tells no friend again.
		SetPlayer(Unique("other"));
		GameRun.Start();
		Assert.Equal(SocialInitializer.PrimaryStatus.connected, SocialInitializer.primaryStatus);
		Assert.Equal(id, ClanOfTheCloudUtil.Gamer.GamerId);
		Assert.Single(palEvents);
	}

	[Fact]
	public void FacebookButtonLinksTheAccountMatchesFriendsFromEveryPageThenInvites()
	{
		string me = Unique("fb"), palFb = Unique("fbpal");
		StartAs(me);
		Gamer pal = Gamer(palFb, LoginNetwork.Facebook);
		SignInStandIn.FacebookFriends.AddRange(new[] { ("x1", "A", "B", "A B"), ("x2", "C", "D", "C D"), (palFb, "Pal", "E", "Pal E") });
		// The first tap fails to sign in, so Facebook stays unconnected and the button keeps its
		// connect face.
		SetPlayer(me, fails: true);
		Assert.True(Engine.Tap("Canvas/MainPanel/grid/btnFacebook"));
		Engine.Wait(1);
		Assert.Equal(SocialInitializer.FacebookStatus.notConnected, SocialInitializer.facebookStatus);
		Assert.True(FacebookButtonShows("connect"));
		SetPlayer(me);
		Assert.True(Engine.Tap("Canvas/MainPanel/grid/btnFacebook"));
		Engine.Wait(1);
		Assert.Equal(SocialInitializer.FacebookStatus.connected, SocialInitializer.facebookStatus);
		Assert.True(FacebookButtonShows("invite"));
		string id = ClanOfTheCloudUtil.Gamer.GamerId;
		// Logging in with me as a Facebook id gives back the same gamer, so the Facebook account
		// was linked.
		Assert.Equal(id, Get(ClanOfTheCloudUtil.Cloud.Login(LoginNetwork.Facebook, me, "t", true)).GamerId);
		Assert.True(Get(ClanOfTheCloudUtil.Gamer.Properties.Domain(Cross).GetKey("isFacebookUser")).GetBool("isFacebookUser"));
		Assert.Equal(new[] { id }, FriendIds(pal, Cross));
		Assert.Equal(100, SignInStandIn.Achievements["ACHIEVEMENT_ID_FACEBOOK"]);
		int invites = SignInStandIn.Invites.Count;
		// Once connected, a further tap sends one invite.
		Assert.True(Engine.Tap("Canvas/MainPanel/grid/btnFacebook"));
		Engine.Wait(1);
		Assert.Equal(invites + 1, SignInStandIn.Invites.Count);
	}

	[Fact]
	public void FriendsScoreShowsAsAMarkerWithItsAvatarAndPassingItNotifiesTheFriend()
	{
		string me = Unique("me");
		StartAs(me);
		string id = ClanOfTheCloudUtil.Gamer.GamerId, board = "leaderboard" + GameStatic.RND_SEED;
		Gamer pal = Gamer(Unique("pal"));
		MakeFriends(pal, Cross, me);
		Bundle profile = Bundle.CreateObject();
		// The avatar is uploaded to pal's storage and its getURL is put into pal's profile.
		profile["avatar"] = Get(pal.GamerVfs.Domain(Cross).SetKeyBinary("avatar", png)).AsBundle().GetString("getURL");
		Get(pal.Profile.Set(profile));
		Get(pal.Scores.Domain(Cross).Post(8, board, ScoreOrder.HighToLow));
		List<Bundle> palEvents = Events(pal, "private");
		FreshDay();

		GameRun.Start();
		// Tapping the touch zone starts a run; the one marker found belongs to pal, the one friend
		// made.
		Assert.True(Engine.Tap("Canvas/HomePanel/touchZone"));
		UserBestPosition marker = Assert.Single(UnityEngine.Object.FindObjectsOfType<UserBestPosition>());
		Assert.Equal(pal.GamerId, marker.GetGamerID());
		Engine.Wait(0.1f);
		// After a tenth of a second the avatar has loaded; its width 32 comes from the png header.
		Assert.Equal(32, marker.transform.Find("thumb").GetComponent<SpriteRenderer>().sprite.texture.width);
		Engine.Wait(5);
		// After five more seconds the marker stands at x 8 or beyond, and pal was told once, by
		// me.
		Assert.True(marker.transform.position.x >= 8);
		Assert.Equal(id, (string)Assert.Single(palEvents)["from"]);
	}

	[Fact]
	public void FriendNoticeIsSentOncePerScoreOnlyWhenLoggedAndOwnBestShowsWithoutFriends()
	{
		GameRun.Start();
		Gamer pal = Gamer(Unique("pal"));
		List<Bundle> palEvents = Events(pal, "private");
		GameRun.InTwoLanguages(() =>
		{
			FriendsNotifier.NotifyForHighscore(pal.GamerId, 30);
			Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
		});
		FriendsNotifier.NotifyForHighscore(pal.GamerId, 30);
		FriendsNotifier.NotifyForHighscore(pal.GamerId, 31);
		Engine.Wait(0.1f);
		// Three calls, two events: the repeated score 30 is sent once and 31 as a new one.
		Assert.Equal(2, palEvents.Count);

		StartAs(Unique("nobody"), signInFails: true);
		// After a start whose sign-in fails no one is logged in, so nothing is sent for 32.
		FriendsNotifier.NotifyForHighscore(pal.GamerId, 32);
		Engine.Wait(0.1f);
		Assert.Equal(2, palEvents.Count);
		GameRun.SetStatic(typeof(HighscoreManager), "friendScoreList", new List<FriendScore>());
		// Math.Max keeps any higher saved best, so the best is at least 25; with the friend score
		// list empty, the one marker is the player's own, with an empty gamer id.
		GameStatic.SetDailyBestScore(Math.Max(GameStatic.GetDailyBestScore(), 25));
		Assert.True(Engine.Tap("Canvas/HomePanel/touchZone"));
		UserBestPosition own = Assert.Single(UnityEngine.Object.FindObjectsOfType<UserBestPosition>());
		Assert.Equal("UserBestPosition", own.name);
		Assert.Equal("", own.GetGamerID());
	}

	[Fact]
	public void AchievementsAreReportedToTheSignInPlatform()
	{
		DateTime yesterday = DateTime.UtcNow.AddDays(-1);
		GameRun.Start();
		FreshDay();
		// Marking yesterday's seed as played makes the next start count two days: yesterday and
		// today.
		PlayerPrefs.SetString("playedSeeds", yesterday.Year + "" + yesterday.DayOfYear + ",");
		foreach (string tier in new[] { "Bronze", "Silver", "Gold" })
		{
			// These flags are statics kept across starts in this process, so they go back to false
			// first.
			GameRun.SetStatic(typeof(AchievmentManager), "exceedDistance" + tier, false);
		}
		GameRun.Start();
		Dictionary<string, double> got = SignInStandIn.Achievements;
		Assert.Equal(100, got["ACHIEVEMENT_ID_PLAY_2_DAYS"]);
		Assert.False(got.ContainsKey("ACHIEVEMENT_ID_PLAY_5_DAYS"));

		Assert.True(Engine.Tap("Canvas/HomePanel/touchZone"));
		GameRun.Fly(5);
		Engine.Wait(20);
		Assert.Equal(100, got["ACHIEVEMENT_ID_DISTANCE_BRONZE"]);
		Assert.False(got.ContainsKey("ACHIEVEMENT_ID_DISTANCE_SILVER"));
		Assert.Equal(1, got["ACHIEVEMENT_ID_CRASH_BRONZE"]);
		Assert.Equal(1, got["ACHIEVEMENT_ID_CRASH_GOLD"]);
		Assert.True(got["ACHIEVEMENT_ID_RUN_TOTAL_BRONZE"] > 50);
		Assert.Equal(got["ACHIEVEMENT_ID_RUN_TOTAL_BRONZE"], got["ACHIEVEMENT_ID_RUN_TOTAL_GOLD"]);

		AchievmentManager.UnlockBalloonCollection(10);
		AchievmentManager.PlayWithFriends(4);
		Engine.Wait(0.1f);
		Assert.True(got.ContainsKey("ACHIEVEMENT_ID_BALLOONS_10") && !got.ContainsKey("ACHIEVEMENT_ID_BALLOONS_20"));
		Assert.True(got.ContainsKey("ACHIEVEMENT_ID_FRIENDS_4") && !got.ContainsKey("ACHIEVEMENT_ID_FRIENDS_10"));
	}

	[Fact]
	public void GameCenterLoginFriendsAvatarAndProfileRunAsChainSteps()
	{
		string me = Unique("gc"), palId = Unique("gcpal");
		StartAs(me, signInFails: true);
		SetPlayer(me);
		Gamer pal = Gamer(palId, LoginNetwork.GameCenter);
		SignInStandIn.Friends.Add((palId, "Pal"));
		// Each Child call adds the next step, so they run as platform login, server login, friends
		// list, friend fetch, avatar upload and profile update, and done is set after the last.
		var chain = new Chain("game center");
		GameCenterUtil.Login(chain);
		ClanOfTheCloudUtil.Login(chain.Child());
		GameCenterUtil.GetFriendsList(chain.Child());
		ClanOfTheCloudUtil.FetchFriends(chain.Child());
		ClanOfTheCloudUtil.UploadSocialAvatar(chain.Child());
		Chain last = chain.Child();
		ClanOfTheCloudUtil.UpdateUserProfile(last);
		bool done = false;
		last.OnNext(o => done = true);
		chain.Begin();
		Engine.Wait(1);
		Assert.True(done);

		// Steps share data through the root: loginInfo names the network used, and thumbURL is the
		// avatar the profile ends with.
		var login = (Dictionary<string, object>)chain.GetStoredData("loginInfo");
		Assert.Equal(LoginNetwork.GameCenter, login["network"]);
		string id = ClanOfTheCloudUtil.Gamer.GamerId;
		Assert.Equal(id, Get(ClanOfTheCloudUtil.Cloud.Login(LoginNetwork.GameCenter, me, "", true)).GamerId);
		Assert.Equal(new[] { id }, FriendIds(pal, Cross));
		GamerProfile profile = Get(ClanOfTheCloudUtil.Gamer.Profile.Get());
		Assert.Equal(me, (string)profile["displayName"]);
		Assert.NotEmpty((string)profile["lang"]);
		Assert.Equal(chain.GetStoredData("thumbURL"), (string)profile["avatar"]);
		Assert.Equal(0xD8, new WWW(profile["avatar"]).bytes[1]);
	}

	[Fact]
	public void ChainStepsAreCutWhenSignInOrFacebookIsMissing()
	{
		GameRun.Start();
		var cuts = new List<string>();
		SetPlayer(Unique("cut"), fails: true);
		// The expected order differs from the Begin order: the link step, begun second, is cut
		// before the Game Center login.
		GameCenterUtil.Login(new Chain()).OnCut(o => cuts.Add("game center")).Begin();
		var link = new Chain();
		link.StoreData("isFacebookUser", false);
		ClanOfTheCloudUtil.LinkToFacebook(link);
		link.OnCut(o => cuts.Add("link")).Begin();
		FacebookUtil.FetchFriends(new Chain()).OnCut(o => cuts.Add("friends")).Begin();
		Engine.Wait(0.5f);
		Assert.Equal(new[] { "link", "game center", "friends" }, cuts);
	}

	[Fact]
	public void CloudAndFacebookInitializersLogInAndNotifyFriendsOnce()
	{
		string me = Unique("ci"), palFb = Unique("cifb");
		GameRun.Start();
		SetPlayer(me);
		var go = new GameObject("initializers");
		var cloud = go.AddComponent<ClanOfTheCloudInitializer>();
		var old = go.AddComponent<ClanOfTheCloudInitializerOld>();
		bool ready = false, oldReady = false;
		cloud.Initialize(ok => ready = ok);
		Assert.True(ready && cloud.GetStatus() == "success");
		DateTime now = DateTime.UtcNow;
		Assert.Equal(int.Parse(now.Year + "" + now.DayOfYear), GameStatic.RND_SEED);
		old.Initialize(ok => oldReady = ok);
		Assert.True(oldReady && old.GetStatus() == "success");

		Assert.True(Get(ClanOfTheCloudInitializer.LoginToClanOfTheCloud(LoginNetwork.GooglePlayGames, me, "t")));
		Gamer mine = ClanOfTheCloudInitializer.Gamer;
		Assert.Equal(me, (string)ClanOfTheCloudInitializer.GamerProfile["displayName"]);
		Gamer pal = Get(ClanOfTheCloudInitializer.Cloud.Login(LoginNetwork.Facebook, palFb, "t"));
		MakeFriends(pal, "private", me);
		List<Bundle> palEvents = Events(pal, "private");
		// Each new-player notice is written in every language, and the player's language is kept.
		GameRun.InTwoLanguages(() =>
		{
			// Two calls give pal one event: the new-player notice goes out once.
			Assert.True(Get(ClanOfTheCloudInitializer.ProcessAsNewPlayer()));
			Assert.True(Get(ClanOfTheCloudInitializer.ProcessAsNewPlayer()));
			Engine.Wait(0.1f);
			Assert.Single(palEvents);

			var facebook = go.AddComponent<FacebookInitializer>();
			bool fbReady = false;
			facebook.Initialize(ok => fbReady = ok);
			Engine.Wait(0.1f);
			Assert.True(fbReady && FB.IsInitialized);
			SignInStandIn.FacebookFriends.AddRange(new[] { ("y1", "A", "B", "A B"), ("y2", "C", "D", "C D"), (palFb, "Pal", "E", "Pal E") });
			int logins = 0;
			FacebookInitializer.Login().Done(d => logins++);
			Engine.Wait(1);
			FacebookInitializer.Login().Done(d => logins++);
			Engine.Wait(1);
			// Both Facebook logins finish, yet pal gets only one more event, so palEvents grows
			// from 1 to 2.
			Assert.Equal(2, logins);
			Assert.Equal(2, palEvents.Count);
			Assert.Equal(mine.GamerId, Get(ClanOfTheCloudInitializer.Cloud.Login(LoginNetwork.Facebook, me, "t", true)).GamerId);

			// The old initializer's own login is an empty stub; its new-player notice runs for a gamer set on it.
			ClanOfTheCloudInitializerOld.Gamer = pal;
			ClanOfTheCloudInitializerOld.GamerProfile = Get(pal.Profile.Get());
			ClanOfTheCloudInitializer.Loop.Stop();
			List<Bundle> myEvents = Events(mine, "private");
			Assert.True(Get(ClanOfTheCloudInitializerOld.ProcessAsNewPlayer()));
			Assert.True(Get(ClanOfTheCloudInitializerOld.ProcessAsNewPlayer()));
			Engine.Wait(0.1f);
			Assert.Equal(pal.GamerId, (string)Assert.Single(myEvents)["from"]);
			Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
		});

		// A server that refuses the gamer's session rejects the notice instead of leaving it unanswered.
		ClanOfTheCloudInitializer.Gamer = (Gamer)Activator.CreateInstance(typeof(Gamer), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { null, Unique("gone"), "s" }, null);
		Assert.Throws<CotcException>(() => Get(ClanOfTheCloudInitializer.ProcessAsNewPlayer()));
	}

	[Fact]
	public void PlayGamesConnectLogsInThenPlaysAndTestBinaryUploads()
	{
		string me = Unique("pg");
		GameRun.Start();
		SetPlayer(me);
		new GameObject("cloud").AddComponent<ClanOfTheCloudInitializer>().Initialize(ok => { });
		GameObject manager = GameObject.Find("GameManager");
		new GameObject("connect").AddComponent<PlayGamesConnect>();
		Engine.Wait(0.5f);
		// PlayGamesConnect brings in a GameManager that the game scene lacked, within half a
		// second.
		Assert.True(manager == null && GameObject.Find("GameManager") != null);
		Assert.Equal(me, (string)ClanOfTheCloudInitializer.GamerProfile["displayName"]);

		SetPlayer(Unique("pgx"), fails: true);
		manager = GameObject.Find("GameManager");
		new GameObject("connect").AddComponent<PlayGamesConnect>();
		Engine.Wait(0.5f);
		Assert.True(manager == null && GameObject.Find("GameManager") != null);
		// With sign-in failing, a GameManager still appears and the profile is still the one from
		// me's login.
		Assert.Equal(me, (string)ClanOfTheCloudInitializer.GamerProfile["displayName"]);

		var lines = new List<string>();
		Engine.OnLog = lines.Add;
		new GameObject("binary").AddComponent<TestBinary>();
		Engine.Wait(0.2f);
		string upload = lines.Find(l => l.StartsWith("PLOG : upload data : "));
		Assert.Contains("PLOG : upload success : True", lines);
		string url = Bundle.FromJson(upload.Substring("PLOG : upload data : ".Length)).GetString("getURL");
		Assert.Equal(new byte[] { 1, 2, 3, 4 }, new WWW(url).bytes);
	}

	[Fact]
	public void ChainRunsStepsInOrderRetriesCutsAndKeepsDataOnTheRoot()
	{
		var log = new List<string>();
		var cut = new ManualResetEventSlim();
		var root = new Chain("root");
		Chain b = root.Child("b"), c = root.Child("c"), d = b.Child("d");
		root.Todo(() => { log.Add("a"); root.StoreData("k", 7); root.DoNext("x"); });
		root.OnNext(o => log.Add("next " + o));
		b.Todo(() => { log.Add("b" + b.todoCount); if (b.todoCount > 1) b.DoNext(); else b.RetryIn(1); });
		c.Todo(() => { log.Add("c" + c.root.GetStoredData("k")); c.Cut("stop"); });
		c.OnCut(o => { log.Add("cut " + o); cut.Set(); });
		d.Todo(() => log.Add("d"));
		root.Begin();
		Assert.True(cut.Wait(5000), string.Join(",", log));
		// d, a child of b, never runs: after b goes on, c runs and cuts.
		Assert.Equal(new[] { "a", "next x", "b1", "b2", "c7", "cut stop" }, log);
		// Data lives on the root only; asking a child for it throws a plain Exception, the exact
		// type Assert.Throws needs.
		Assert.Throws<Exception>(() => b.GetStoredData("k"));
	}
}
