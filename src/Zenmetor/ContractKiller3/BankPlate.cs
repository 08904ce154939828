/*
 * Fills one bank product card and routes its tap. Init either sets up the free card, which shows a
 * free label and a fixed pack icon and keeps no IAP reference, or fills the amount, the store or
 * default price, and the popular, sale, bonus and reward badges from the IAP reference. Purchase
 * picks the action from that state: the free card opens an offer wall, offline shows an error, ids
 * containing "sub" are bought straight through the wrapper, and the rest go to the dialog's
 * callback.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.IAP;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Plugins.AAds.IAPs;
using UnityEngine;
using System;

namespace Zenmetor.ContractKiller3
{
	public class BankPlate : MonoBehaviour
	{
		public LabelLocalization HardCurrencyLabel;
		public LabelLocalization PriceLabel;
		public LabelLocalization BonusLabel;
		public StoreItemIcon Icon;
		public GameObject MostPopular;
		public LabelLocalization MostPopularText;
		public GameObject SaleBadge;
		public LabelLocalization SaleText;
		public GameObject RewardBadge;
		private IAPRef _iapRef;
		private Action<IAPRef, string, bool> _onPurchasePressed;

		public void Init(IIAPProduct product, IAPRef iapRef, bool isFreeCard, Action<IAPRef, string, bool> onPurchasePressed)
		{
			if (isFreeCard)
			{
				HardCurrencyLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");
				PriceLabel.nonLocalizedText = Strings.GetStringFormat("LID_FREE");
				MostPopular.SetActive(false);
				SaleBadge.SetActive(false);
				BonusLabel.gameObject.SetActive(false);
				StoreItemRef sir_hc = Env.play.reference.Get<StoreItemRef>("item_gold_pack_6");
				Icon.Init(sir_hc);
				_onPurchasePressed = onPurchasePressed;
			}
			else
			{
				_iapRef = iapRef;
				_onPurchasePressed = onPurchasePressed;

				StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(_iapRef.Get_store_item_id());
				HardCurrencyLabel.nonLocalizedText = UIUtil.ToShortString(storeItemRef.Get_amount());
				PriceLabel.nonLocalizedText = GetPriceOfIAP(iapRef);
				UIUtil.InitItemIconWithStoreItem(Icon, storeItemRef);

				string mostPopularLID = _iapRef.Get_most_popular_text_lid();
				bool mostPopularShow = !string.IsNullOrEmpty(mostPopularLID);
				MostPopular.SetActive(mostPopularShow);
				if (mostPopularShow)
				{
					MostPopularText.nonLocalizedText = Strings.GetString(mostPopularLID);
				}

				float saleRatio = _iapRef.Get_sale_ratio();
				bool saleShow = saleRatio > 0;
				SaleBadge.SetActive(saleShow);
				if (saleShow)
				{
					// A ratio of 0.25 becomes 25 percent; flooring drops any fraction, so 0.259
					// shows 25.
					int percent = Mathf.FloorToInt(saleRatio * 100);
					SaleText.nonLocalizedText = Strings.GetStringFormat("LID_SALE_PERCENT", percent);
				}

				float bonusPercent = _iapRef.Get_bonus_percent();
				bool bonusShow = bonusPercent > 0;
				BonusLabel.gameObject.SetActive(bonusShow);
				if (bonusShow)
				{
					int percent = Mathf.FloorToInt(bonusPercent * 100);
					BonusLabel.nonLocalizedText = Strings.GetStringFormat("LID_MORE_FREE_PERCENT", percent);
				}

				InitRewardBadge();
			}			
		}
		
		public void Purchase()
		{
			
			// Free cards are recognised by comparing the label with the localized free string,
			// since they hold no _iapRef; this check comes first so the branches below, which read
			// _iapRef, never see a free card.
			if(HardCurrencyLabel.nonLocalizedText == Strings.GetStringFormat("LID_FREE"))
			{
				if( AJavaTools.Properties.IsBuildGoogle() )
				{
					Zenmetor.Plugins.AAds.SponsorPay.LaunchOfferWall();
				}
				else
				{
					AAds.Tapjoy.Launch(true);
				}
			}
			else if(AJavaTools.Internet.GetNetworkReachability() == NetworkReachability.NotReachable)
			{
				ADebug.Log("DDD: Not reachable");
				StandardDialog.CreateOK(Strings.GetParticularString("Dialog caption for network error", "NETWORK ERROR"),
				                        Strings.GetParticularString("Dialog message for network error", "NETWORK ERROR HAS OCCURRED. CHECK YOUR INTERNET CONNECTION AND TRY AGAIN"),
				                        null);
			}
            else if (_iapRef.product_id.Contains("sub"))
            {
                // Subscriptions skip the dialog callback and request the purchase with the full
                // product id from GWH_Wrapper.
                string fullProductId = GWH_Wrapper.Instance.GetFullProductId(_iapRef.product_id);
                ADebug.Log("DALTEREL: Sub full productId " + fullProductId);
                AIAP_Wrapper.Instance.RequestPurchase(fullProductId);
            }
			else
			{
				// Passes the shown price and whether the reward badge is on, which decides whether
				// the dialog offers the reward flow.
				_onPurchasePressed(_iapRef, PriceLabel.nonLocalizedText, RewardBadge.activeSelf);
			}

		}
		
		/// <summary>
		/// Looks up the store price by the lowercased product id, or by the wrapper's full id for
		/// ids containing "sub"; a missing price table or entry falls back to "$" plus the default
		/// price.
		/// </summary>
		public string GetPriceOfIAP(IAPRef iapRef)
		{
			string result = null;
			Dictionary<string, string> itemsPrices = Env.iaps.ItemsRecieved;
			if (itemsPrices != null)
			{
				if (iapRef.product_id.ToLower().Contains("sub"))                
                {
				    itemsPrices.TryGetValue(
                        GWH_Wrapper.Instance.GetFullProductId(iapRef.product_id.ToLower()),
                        out result);
                }
				else
                {
				    itemsPrices.TryGetValue(iapRef.product_id.ToLower(), out result);
                }
			}
			if (result != null)
			{
				Debug.Log("DDD: item.price");
				return result;
			}
			else
			{
				Debug.Log("DDD: default.price");
				return "$" + iapRef.Get_default_price();
			}
		}

		/// <summary>
		/// The badge shows only when the IAP has a reward whose item pack exists and the store
		/// still offers that pack.
		/// </summary>
		private void InitRewardBadge()
		{
			bool show = false;
			IAPRewardRef iapRewardRef = Env.play.rules.GetIAPRewardRef(_iapRef);
			if (iapRewardRef != null)
			{
				ItemPackRef itemPackRef = Env.play.reference.Get<ItemPackRef>(iapRewardRef.pack_id);
				if (itemPackRef != null && Env.store.IsItemAvailable(itemPackRef))
				{
					show = true;
				}
			}
			RewardBadge.SetActive(show);
		}
	}
}
