using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The offers that come with a time or a moment: the limited-time offers, which a level or a
	/// mission starts as a watchdog item of the game state and which end with it, and the one-time
	/// offers that Play shows after a mission, each to be shown once.
	/// </summary>
	public class Offers : Service
	{
		/// <summary>
		/// + offer id: the end time of the limited-time offer whose popup was shown, so each start
		/// of an offer shows it once.
		/// </summary>
		private const string LIMITED_TIME_OFFER_SHOWN_PREFIX = "limited_time_offer_shown_";
		/// <summary>
		/// + offer id: set while a one-time offer's popup is open. A popup that was never closed
		/// (the game quit) is forced: it shows again.
		/// </summary>
		private const string ONE_TIME_OFFER_OPENED_PREFIX = "one_time_offer_opened_";
		/// <summary>
		/// + offer id: set when a one-time offer's popup was closed; it is not offered again.
		/// </summary>
		private const string ONE_TIME_OFFER_CLOSED_PREFIX = "one_time_offer_closed_";

		#region Limited-time offers

		/// <summary>
		/// The running limited-time offer, by Play's rule (the latest started whose packs both still
		/// hold a weapon the player lacks); null when none runs.
		/// </summary>
		public LimitedTimeOfferRef GetActiveLimitedTimeOffer()
		{
			return Env.play.GetActiveLimitedTimeOffer();
		}

		/// <summary>
		/// When the offer ends (UTC); DateTime.MinValue when it does not run.
		/// </summary>
		public DateTime GetLimitedTimeOfferEndTime(LimitedTimeOfferRef offer)
		{
			WatchdogItem item = Env.play.rules.GetWatchdogItem(offer.id);
			return item == null ? DateTime.MinValue : item.ExpirationTime;
		}

		public bool HasActualLimitedTimeOffer(out TimeSpan timeLeft)
		{
			LimitedTimeOfferRef offer = GetActiveLimitedTimeOffer();
			if (offer == null)
			{
				timeLeft = TimeSpan.Zero;
				return false;
			}
			timeLeft = GetLimitedTimeOfferEndTime(offer) - Env.serverTime.UtcNow;
			return true;
		}

		/// <summary>
		/// Opens the popup of the running limited-time offer, once per start of the offer; not
		/// during the tutorial nor out of the menus.
		/// </summary>
		public void TryShowLimitedTimeOfferPopup()
		{
			if (!ScreensManager.Exists() || Env.play.rules.gameState.TutorialData.InProgress())
			{
				return;
			}

			LimitedTimeOfferRef offer = GetActiveLimitedTimeOffer();
			if (offer == null)
			{
				return;
			}

			string key = LIMITED_TIME_OFFER_SHOWN_PREFIX + offer.id;
			string endTime = GetLimitedTimeOfferEndTime(offer).Ticks.ToString();
			if (PlayerPrefs.GetString(key) == endTime)
			{
				return;
			}
			PlayerPrefs.SetString(key, endTime);
			PlayerPrefs.Save();

			LimitedTimeOfferDialog.Create(offer, true);
		}

		#endregion

		#region One-time offers

		/// <summary>
		/// The offer's popup was opened and never closed: it shows again, first of the mission's
		/// offers.
		/// </summary>
		public bool IsOneTimeOfferForced(string offerId)
		{
			return PlayerPrefs.GetInt(ONE_TIME_OFFER_OPENED_PREFIX + offerId, 0) > 0;
		}

		/// <summary>
		/// The offer was shown and closed: it is not offered again.
		/// </summary>
		public bool IsOneTimeOfferForbidden(string offerId)
		{
			return PlayerPrefs.GetInt(ONE_TIME_OFFER_CLOSED_PREFIX + offerId, 0) > 0 && !IsOneTimeOfferForced(offerId);
		}

		public void OnOneTimeOfferPopupOpened(string offerId)
		{
			PlayerPrefs.SetInt(ONE_TIME_OFFER_OPENED_PREFIX + offerId, 1);
			PlayerPrefs.Save();
		}

		public void OnOneTimeOfferPopupClosed(string offerId)
		{
			PlayerPrefs.DeleteKey(ONE_TIME_OFFER_OPENED_PREFIX + offerId);
			PlayerPrefs.SetInt(ONE_TIME_OFFER_CLOSED_PREFIX + offerId, 1);
			PlayerPrefs.Save();
		}

		#endregion
	}
}
