/*
 * Countable variant of the big plate controller. It shows the amounts text instead of the armor
 * group, never marks the plate as owned, buys through the countable purchase path and puts the
 * icon under the plain icon offset.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlateControllerCountable : BigItemPlate.IController
	{
		public BigItemPlateControllerCountable(BigItemPlate plate)
		{
			_plate = plate;
		}

		public void Init(StoreItemRef item)
		{
			_plate.CountableAmounts.nonLocalizedText = Strings.GetString(item.Get_lid_amounts());
			_plate.CountableAmounts.gameObject.SetActive(true);
			_plate.ArmorGroup.SetActive(false);
		}

		public void Refresh()
		{
			_plate.OwnedPlate.SetActive(false);
		}

		public void Buy(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
		{
			Env.play.BuyCountable(item, currency, price, withConversion);
		}

		public Transform IconOffset
		{
			get
			{
				return _plate.IconOffset;
			}
		}

		private BigItemPlate _plate;
	}
}
