/*
 * Offers free items in return for watching a video ad, as a service that keeps the current offer
 * from the game rules. StartUp subscribes to watchdog expiry messages and loads the offer, and the
 * offer is reloaded when an expired item is a free-items reference. IsAvailable needs a loaded
 * offer, a preloaded video for this environment and no watchdog item recorded for the offer id.
 * Open starts the video for the zone that matches the environment name.
 */
using System;

using static Zenmetor.ContractKiller3.Message;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;
using Zenmetor;

namespace Services
{
	public class FreeItems : Service, ISubscriber, MessageWatchdogItemExpired.ISubscriber
	{
		CVAOfferRef _offer;

		bool _isCVAWatchStarted = false;

		public bool IsAvailable { get { return HaveAvailableProviders() && _offer != null && Env.play.rules.GetWatchdogItem(_offer.id) == null; } private set { } }

		public bool IsEnabled { get { return RefUtils.GetBoolOrDefault(Env.play.reference, "free_items_enabled", false); } }

		public void OnWatchdogItemExpired(string itemId)
		{
			if(Env.play.reference.Find<CVAFreeItemsRef>(itemId) != null)
			{
				_offer = Env.play.rules.GetFreeItemsCVAOffer();
			}
		}

		public void Open(Action finished)
		{
		     
            if (!_isCVAWatchStarted && !Env.nativeViewSemaphoreLocked)
			{
				string selectedZoneId = string.Empty;
				// Picks the first zone id that contains the lower-cased environment name, e.g.
				// "x_prod_y" for an environment named Prod.
				foreach (string zoneId in _offer.adColonyZoneIds)
				{
					if (zoneId.Contains(Env.ids.envName.ToString().ToLower()))
					{
						selectedZoneId = zoneId;
						break;
					}
				}
				ADebug.Log("DDD: ResultDialog.OnWatchCVAVideoTapped -> zone_id = " + selectedZoneId);
				if (!String.IsNullOrEmpty(selectedZoneId))
				{
					_isCVAWatchStarted = true;
					AAds_Wrapper.buttonCVAPressed = true;
	                AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, selectedZoneId);
					_isCVAWatchStarted = false;
				}
				else
				{
	                ADebug.LogError("DDD: ResultDialog.OnWatchCVAVideoTapped -> Failed to show video with id = " + _offer.id);
				}
			}
			
			// Runs whether or not a video was shown, so callers always get their callback.
			if (finished != null)
			{
				finished.Invoke();
			}
		}

		// override Service

		public override void StartUp()
		{
			base.StartUp();
			GameMessenger.Get<MessageWatchdogItemExpired>().Subscribe(this);
			_offer = Env.play.rules.GetFreeItemsCVAOffer();
			_isCVAWatchStarted = false;
		}

		public override void ShutDown()
		{
			GameMessenger.Get<MessageWatchdogItemExpired>().Unsubscribe(this);
			base.ShutDown();
		}

		// private

		bool HaveAvailableProviders()
		{
			if (_offer == null)
			{
				return false;
			}
			bool isAvailable = false;
            // Checks a preload keyed by a fixed prefix plus the environment name, not by the
            // offer's own zone ids.
            isAvailable |= AAds_Wrapper.Instance.IsVideoAdPreloaded("ad_colony_offer_free_items_zone_id_" + Env.ids.envName.ToString().ToLower());		    
			return isAvailable;
		}

        private void InterstitionalDidDismissed()
        {
        }
	}
}
