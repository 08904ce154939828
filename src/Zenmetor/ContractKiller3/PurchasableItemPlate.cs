/*
 * Shows a store plate with a buy button. RefreshSale picks the first currency that has a nonzero
 * price and sets ButtonBuy up as a sale or a regular offer. Pressing the button passes Item,
 * Currency and Price to Env.play.TryToBuy, with Buy as the callback. Buy refreshes the plate,
 * plays the buy sound, broadcasts MessageItemBought and forwards the conversion flag to the
 * callback stored by Init.
 */
using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	public class PurchasableItemPlate : BaseItemPlate
	{
		public long Price { get; protected set; }

		public CountableItemType Currency { get; protected set; }

		public StoreBuyButton ButtonBuy;

		Action<bool> _onBuy;


		public void Init (StoreItemRef itemRef, int level = -1, Action<bool> onBuy = null)
		{
			base.Init (itemRef, level);
			_onBuy = onBuy;
		}

		public void OnBuyButtonPressed ()
		{
			Env.play.TryToBuy (Item, Currency, Price, true, Buy);
		}

		public override void RefreshSale ()
		{
			base.RefreshSale ();
			if (CanBePurchased) {
				// Currencies are tried in the order tc, hc, fc, sc. For example, a tc price of 0
				// and an hc price of 50 gives Currency hc and Price 50. If all four prices are 0,
				// Currency ends as sc with Price 0.
				Currency = CountableItemType.tc;
				Price = Env.play.rules.GetPrice (Item, Currency);

				if (Price == 0L) {
					Currency = CountableItemType.hc;
					Price = Env.play.rules.GetPrice (Item, Currency);

					if (Price == 0L) {
						Currency = CountableItemType.fc;
						Price = Env.play.rules.GetPrice (Item, Currency);

						if (Price == 0L) {
							Currency = CountableItemType.sc;
							Price = Env.play.rules.GetPrice (Item, Currency);
						}
					}
				}

				if (_isOnSale) {
					long regularPrice = Env.play.rules.GetRegularPrice (Item, Currency);
					ButtonBuy.InitSale (Currency, regularPrice, Price, 0, 0, OnBuyButtonPressed);
				} else {
					ButtonBuy.InitRegular (Currency, Price, 0, 0, OnBuyButtonPressed);
				}
			}

			// When a subclass makes CanBePurchased false, the button is hidden and Currency and
			// Price keep their previous values.
			ButtonBuy.gameObject.SetActive (CanBePurchased);
		}


		protected virtual bool CanBePurchased { get { return true; } }

		protected virtual void Buy (StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
		{
		    Refresh ();
		    UIButtonSound.PlaySound (UIButtonSound.ButtonSound.Buy);
		    GameMessenger.Get<MessageItemBought> ().Send (storeItem.id, CountableItem.id (currency));
		    _onBuy.InvokeEvent(withConversion);
		}
	}
}
