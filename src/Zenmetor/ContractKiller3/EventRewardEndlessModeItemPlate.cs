/*
 * Endless-mode reward plate that fills only the icon, name and amount, so the single, grand and
 * color arguments and the league-item case are all ignored.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;
namespace Zenmetor.ContractKiller3
{
	public class EventRewardEndlessModeItemPlate : EventRewardConsumableItemPlate
	{
		// ------------------------------------------------------------------------
		public override void Init(string id, bool single, bool grand, Color? color)
		{
			StoreItemRef	storeItem	= Env.play.reference.Get<StoreItemRef>(id);
			InitConsumable(storeItem, storeItem.item);
		}
	}
}
