using UnityEngine;

public class HeyzapInitializer : MonoBehaviour , IInitializer
{
	private string status = "waiting";

	public void Initialize(System.Action<bool> success)
	{
		status = "initializing";

		Heyzap.HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", Heyzap.HeyzapAds.FLAG_NO_OPTIONS);
		// The banner is shown only while the no-ads product is unpurchased. The rewarded ad is
		// fetched either way.
		if (!GameStatic.noAdsPurchase.IsPurchased())
		{
			Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions{
				Position = Heyzap.HZBannerShowOptions.POSITION_BOTTOM});
		}
		Heyzap.HZIncentivizedAd.Fetch ();
		status = "success";
		// Reports success right after the calls, without waiting for any Heyzap callback.
		success.Invoke(true);
	}

	public static void ShowBanner()
	{
		if (!GameStatic.noAdsPurchase.IsPurchased())
		{
			Heyzap.HZBannerAd.ShowWithOptions(new Heyzap.HZBannerShowOptions{
				Position = Heyzap.HZBannerShowOptions.POSITION_BOTTOM});
		}
	}

	public static void HideBanner()
	{
		Heyzap.HZBannerAd.Hide ();
	}

	/// <summary>
	/// Returns the name of this component - used for status info
	/// </summary>
	/// <returns>The name.</returns>
	public string GetName()
	{
		return "Heyzap";
	}

	/// <summary>
	/// Returns the status of this component - used for status info
	/// </summary>
	/// <returns>The status.</returns>
	public string GetStatus()
	{
		return status;
	}
}
