// Stand-in for the maker's Domob ad plugins, Zenmetor.DoMobAds (interstitials) and Zenmetor.DoMobVideo (the video
// wall). The Domob network can't be reached here: no interstitial is ever available, and the video wall fails to
// load when asked to show. Nothing is earned. Only the calls that the game makes.
using System;

namespace Zenmetor
{
	public static class DoMobAds
	{
		public static event Action interstitialDidLoad;
		public static event Action interstitialDidDismiss;
		public static event Action interstitialDidFailToLoad;

		public static bool IsAvailable
		{
			get { return false; }
		}

		public static void Init(string publisherId, string placementId, string keywords)
		{
		}

		public static void PresentInterstitialAd(string keywords)
		{
			Action handler = interstitialDidFailToLoad;
			if (handler != null)
			{
				handler();
			}
		}
	}

	public static class DoMobVideo
	{
		/// <summary>Raised with the reward amount when a video has been watched: never here.</summary>
		public static event Action<uint> onReward;
		public static event Action videoWallDidClosed;
		public static event Action videoWallDidFailToLoad;

		public static void Init(string publisherId, uint reward)
		{
		}

		public static void PresentVideoWall()
		{
			Action handler = videoWallDidFailToLoad;
			if (handler != null)
			{
				handler();
			}
		}
	}
}
