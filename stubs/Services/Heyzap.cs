// Stand-in for the Heyzap ads SDK: start, interstitial, rewarded (incentivized) video and banner.
// An ad is available once fetched; Show tells the display listener "show", then how it ended, and
// consumes the ad. The banner logs when it appears or goes (Debug.Log), as the device's screen
// would show it. Tests may read or set the public static state.
using UnityEngine;

namespace Heyzap
{
	public static class HeyzapAds
	{
		public const int FLAG_NO_OPTIONS = 0;

		// Publisher id given to Start; null before Start.
		internal static string PublisherId;

		/// <summary>Starts the SDK; interstitials are fetched automatically from here on.</summary>
		public static void Start(string publisherId, int flags)
		{
			PublisherId = publisherId;
			HZInterstitialAd.Ready = true;
		}
	}

	// What the two full-screen ads share; each ad type T has its own static state.
	public abstract class HZFullScreenAd<T>
	{
		public delegate void AdDisplayListener(string adState, string adTag);

		/// <summary>True while a fetched ad waits to be shown.</summary>
		public static bool Ready;
		/// <summary>Number of ads shown.</summary>
		public static int ShownCount;
		static AdDisplayListener listener;

		public static void SetDisplayListener(AdDisplayListener l)
		{
			listener = l;
		}

		public static bool IsAvailable()
		{
			return Ready;
		}

		// Tells "show" then how the ad ended, or "failed" (returning false) when none was fetched.
		protected static bool Show(string ending)
		{
			if (!Ready)
			{
				Tell("failed");
				return false;
			}
			Ready = false;
			ShownCount++;
			Tell("show");
			Tell(ending);
			return true;
		}

		static void Tell(string state)
		{
			if (listener != null)
			{
				listener(state, "default");
			}
		}
	}

	public sealed class HZInterstitialAd : HZFullScreenAd<HZInterstitialAd>
	{
		public static void Show()
		{
			if (Show("hide"))
			{
				// automatic fetching (on since HeyzapAds.Start) loads the next one
				Ready = HeyzapAds.PublisherId != null;
			}
		}
	}

	public sealed class HZIncentivizedAd : HZFullScreenAd<HZIncentivizedAd>
	{
		public static void Fetch()
		{
			Ready = true;
		}

		public static void Show()
		{
			Show("incentivized_result_complete");
		}
	}

	public class HZBannerShowOptions
	{
		public const string POSITION_BOTTOM = "bottom";
		public string Position = POSITION_BOTTOM;
	}

	public static class HZBannerAd
	{
		/// <summary>True while the banner is on screen.</summary>
		public static bool Showing;
		/// <summary>Position of the banner last shown.</summary>
		public static string Position;

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			Showing = true;
			Position = options.Position;
			Debug.Log("BANNER shown at the " + Position);
		}

		public static void Hide()
		{
			Showing = false;
			Debug.Log("BANNER hidden");
		}
	}
}
