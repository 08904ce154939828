/*
 * Plate for refilling daily challenges. Start binds it to the refill item, and it can be bought
 * only when no challenges are left for today.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class ChallengesItemPlate : PurchasableItemPlate
	{
		protected override bool CanBePurchased
		{
			get
			{
				// With 5 per day and 5 done, the amount is 0 and buying is allowed. With 3 done,
				// it is 2 and buying is not allowed.
				return GetAmount() == 0;
			}
		}

		protected override void Start ()
		{
			base.Start ();

			Init(Env.play.GetRefillChallengesItem(), -1);
		}

		protected override void Buy (StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
		{
			// The recharge happens before the base purchase handling runs.
			Env.play.BuyAndRechargeChallenges(storeItem, currency, price, withConversion);

			base.Buy (storeItem, currency, price, withConversion);
		}

		private int GetAmount()
		{
			return Env.play.rules.consts.challengePerDay - Env.play.rules.gameState.PlayerData.ChallengesTodayCount;
		}
	}
}
