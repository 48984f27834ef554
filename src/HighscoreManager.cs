/*
 * Keeps the friends leaderboard for the current seed along with their avatar textures. A hidden
 * GameObject is created on first use and marked Undestructible. Reload replaces the static list
 * when the Clan of the Cloud request completes, so until then GetFriendsScoreList returns the
 * previous list, which starts out empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using CotcSdk;
using elvevo.social;
using CielaSpike;

public class HighscoreManager : MonoBehaviour
{
	private static HighscoreManager instance;
	/// <summary>
	/// Avatar textures keyed by gamer ID; entries last as long as this instance.
	/// </summary>
	private Dictionary<string, Texture2D> cache = new Dictionary<string, Texture2D>();

	private static List<FriendScore> friendScoreList = new List<FriendScore> ();

	public static void Reload() {
		CreateGameObject();
		if (elvevo.social.ClanOfTheCloudUtil.isLogged) {
			PLog.Log ("Reload leaderboard");
			elvevo.social.ClanOfTheCloudUtil.Gamer.Scores.Domain(GameStatic.CROSS_DOMAIN)
			.ListFriendScores("leaderboard" + GameStatic.RND_SEED.ToString())
			.Done(delegate(NonpagedList<CotcSdk.Score> scores) {
				PLog.Log("friends scores loaded : " + scores.Count);
				// A fresh list is assigned instead of clearing the old one, so a list already
				// handed out by GetFriendsScoreList keeps the older scores.
				friendScoreList = new List<FriendScore>();
				for(int i = 0; i < scores.Count; i++) {
					CotcSdk.Score score = scores[i];
					FriendScore friendScore = new FriendScore((int) score.Value, instance.GetCachedTexture(score.GamerInfo), score.GamerInfo);
					friendScoreList.Add(friendScore);
				}
			});
		}

	}

	public static List<FriendScore> GetFriendsScoreList() {
		CreateGameObject();

		return friendScoreList;
	}

	private static void CreateGameObject() 
	{
		if (instance == null) {
			GameObject go = new GameObject();
			instance = go.AddComponent<HighscoreManager>();
			go.AddComponent<Undestructible>();
		}
	}

	public Texture2D GetCachedTexture(GamerInfo gamerInfo) {
        string url = (string) gamerInfo["profile"]["avatar"];
        string gamerID = gamerInfo.GamerId;

		if (cache.ContainsKey (gamerID)) {
			return cache [gamerID];
		}
		// An empty 64 by 64 texture is cached and returned at once, and LoadThumb fills it in
		// place when the download finishes, so callers already holding it see the avatar appear. A
		// gamer already in the cache is not downloaded again, even if the avatar URL changes.
		Texture2D texture = new Texture2D (64, 64, TextureFormat.ARGB32, true);
		cache [gamerID] = texture;
		StartCoroutine (LoadThumb (url, texture));
		return texture;
	}

	IEnumerator LoadThumb(string url, Texture2D texture) {
		WWW www = new WWW (url);
		yield return www;
		texture.LoadImage (www.bytes);
	}
}
