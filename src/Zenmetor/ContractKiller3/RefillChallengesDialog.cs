/*
 * Offers to buy the refill item, priced in the hc currency, which recharges the day's challenges.
 * Create looks up the item and its price, shows the per-day challenge count and wires the buy
 * button to OnBuy. OnBuy passes the purchase to Env.play.TryToBuy.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Offered when no challenges are left for today: buys the refill item, which gives the day's
	/// challenges back.
	/// </summary>
	public class RefillChallengesDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/RefillChallengesDialog";

		public StoreBuyButton ButtonBuy;
		public LabelLocalization ChallengesCount;

		private StoreItemRef _item;
		private CountableItemType _currency;
		private long _price;

		public static RefillChallengesDialog Create()
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as RefillChallengesDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog._item = Env.play.GetRefillChallengesItem();
			dialog._currency = CountableItemType.hc;
			// Without a refill item the price stays 0, and the buy button is hidden below.
			dialog._price = dialog._item != null ? Env.play.rules.GetPrice(dialog._item, dialog._currency) : 0;

			if (dialog.ChallengesCount != null)
			{
				dialog.ChallengesCount.nonLocalizedText = Env.play.rules.consts.challengePerDay.ToString();
			}
			if (dialog.ButtonBuy != null)
			{
				// With no item the button is hidden and never initialised.
				dialog.ButtonBuy.gameObject.SetActive(dialog._item != null);
				if (dialog._item != null)
				{
					dialog.ButtonBuy.InitRegular(dialog._currency, dialog._price, 0, 0, dialog.OnBuy);
				}
			}

			dialog.Init();
			return dialog;
		}

		public void OnBuy()
		{
			if (_item == null)
			{
				return;
			}

			// The dialog closes only inside this callback, so it stays open unless TryToBuy
			// invokes it.
			Env.play.TryToBuy(_item, _currency, _price, true, (item, currency, price, withConversion) =>
			{
				Env.play.BuyAndRechargeChallenges(item, currency, price, withConversion);
				Destroy();
			});
		}

		public void OnClose()
		{
			Destroy();
		}
	}
}
