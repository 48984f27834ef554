/*
 * Plain data holder pairing a friend's score with an avatar texture and gamer info, filled by the
 * constructor.
 */
using UnityEngine;

public class FriendScore {
	public int score;
	public Texture2D avatarTexture;
	public CotcSdk.GamerInfo gamerInfo;

	public FriendScore(int score, Texture2D avatarTexture, CotcSdk.GamerInfo gamerInfo)
	{
		this.score = score;
		this.avatarTexture = avatarTexture;
		this.gamerInfo = gamerInfo;
	}
}
