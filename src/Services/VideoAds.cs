using Zenmetor.ContractKiller3;

namespace Services
{
	/// <summary>
	/// Video ads (AdColony zones): whether a zone has a video ready, showing it, and the currency
	/// earned by watching. No ad network is reached in this build: no zone ever has a video, and
	/// nothing is earned.
	/// </summary>
	public class VideoAds : Service
	{
		/// <summary>
		/// True while a video or offer is on screen (the game keeps its sound settings off then).
		/// </summary>
		public bool offerEnabled { get; private set; }

		public bool IsVideosAvailable()
		{
			return false;
		}

		public bool IsAdColonyVideoAvailableByZone(string zoneId)
		{
			return false;
		}

		/// <summary>
		/// A zone without a video shows nothing.
		/// </summary>
		public void ShowAdColonyVideoAvailableByZone(string zoneId, bool withReward)
		{
			if (!IsAdColonyVideoAvailableByZone(zoneId))
			{
				ADebug.Log("DDD: VideoAds: no video in zone " + zoneId);
			}
		}

		/// <summary>
		/// Asks the network for the currency earned by watching; none is earned here.
		/// </summary>
		public void CheckCurrency()
		{
		}
	}
}
