using UnityEngine;
using Xunit;

public class BalloonCatalogueTests
{
	static readonly int[] prices = {
		0, 25, 25, 50, 50, 100, 125, 150, 200, 225, 250, 300, 325, 350, 400,
		425, 450, 500, 525, 550, 600, 625, 650, 700,
	};

	[Fact]
	public void FreeUnlocksMoveTheNextPriceAlongThePriceListAndAreKept()
	{
		GameRun.Start();
		BalloonManager balloons = GameStatic.balloonManager;
		Assert.Equal(24, balloons.GetTotalBalloonCount());
		Assert.False(balloons.GetBalloonDataAt(0).isLocked());

		int freeCount = GameStatic.freeUnlockedBalloonCount.GetValue();
		int unlocked = balloons.GetTotalUnlockedBalloonCount();
		Assert.Equal(prices[freeCount], balloons.GetNextFreeBalloonPrice());

		BalloonData first = balloons.UnlockFreeBalloon();
		BalloonData second = balloons.UnlockFreeBalloon();
		Assert.NotEqual(first.name, second.name);
		Assert.Equal(unlocked + 2, balloons.GetTotalUnlockedBalloonCount());
		Assert.Equal(prices[freeCount + 2], balloons.GetNextFreeBalloonPrice());

		GameRun.Start();
		Assert.Equal(0, PlayerPrefs.GetInt(first.name + "_isLocked", 1));
		Assert.Equal(0, PlayerPrefs.GetInt(second.name + "_isLocked", 1));
		Assert.Equal(freeCount + 2, PlayerPrefs.GetInt("freeUnlockedBalloonCount", 0));
	}
}
