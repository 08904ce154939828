using UnityEngine;
using Zenmetor.ContractKiller3.Model;

/// <summary>
/// The game's entry to the video and offer ads of the Android ads plugin (AdColony zones for the
/// CVA reward videos, free credits, free videos). No ad network is reached in this build: no video
/// is ever preloaded, so the game does not offer one, and a video asked for anyway does not play.
/// Instance stays null until Init runs.
/// </summary>
public class AAds_Wrapper {
	private static AAds_Wrapper _instance;

	/// <summary>
	/// Set by the game just before a CVA video is shown, so that the video's reward goes to the
	/// CVA offer; cleared once the video is over.
	/// </summary>
	public static bool buttonCVAPressed;

	public AAds_Wrapper () {
	}

	// public properties ----------------------
	public static AAds_Wrapper Instance {
		get { return _instance; }
	}

	// common stuff ---------------------------
	public static void Init () {
		// Repeated Init calls are ignored.
		if (_instance == null) {
			_instance = new AAds_Wrapper();
		}
	}

	public void OnDestroy () {
	}

	// API ------------------------------------
	public bool IsVideoAdPreloaded (string zoneId) {
		return false;
	}

	public void PreloadVideoAd (string zoneId) {
		ADebug.Log("DDD: AAds_Wrapper.PreloadVideoAd " + zoneId + ": no ad network");
	}

	/// <summary>
	/// Preloads the videos of every zone of the offer; a null offer preloads nothing.
	/// </summary>
	public void PreloadCurrentMissionCVAs (CVAOfferRef offer) {
		if (offer == null || offer.adColonyZoneIds == null) {
			return;
		}
		foreach (string zoneId in offer.adColonyZoneIds) {
			PreloadVideoAd(zoneId);
		}
	}

	public void ShowCVAVideoAd (string offerId, string zoneId) {
		ADebug.Log("DDD: AAds_Wrapper.ShowCVAVideoAd " + offerId + " in " + zoneId + ": no video available");
		buttonCVAPressed = false;
	}

	public void showDirectFreeVideos () {
	}

	public void LaunchFreeCredits () {
	}

	/// <summary>
	/// Asks the ad network for rewards earned outside the game (offer walls): none here.
	/// </summary>
	public void QueryRewards () {
	}
}
