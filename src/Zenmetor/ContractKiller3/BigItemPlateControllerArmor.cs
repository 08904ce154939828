/*
 * Armor variant of the big plate controller. It shows damage reduction and remaining hits, marks
 * the plate as owned when the armor is in the inventory, and equips the armor right after buying
 * it. Its icon goes under the plate's armor offset.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BigItemPlateControllerArmor : BigItemPlate.IController
	{
		public BigItemPlateControllerArmor(BigItemPlate plate)
		{
			_plate = plate;
		}

		public void Init(StoreItemRef item)
		{
			_sItem = item;

			var armorRef = Env.play.reference.Get<ArmorRef>(_sItem.item.id);
			// The reduction is a fraction shown as a percent, so 0.25 becomes 25.
			_plate.ArmorDamage.nonLocalizedText = Strings.GetParticularStringFormat("Blue", "LID_ARMOR_DAMAGE", armorRef.damage_reduction * 100);
			_plate.ArmorHits.nonLocalizedText = Strings.GetStringFormat("LID_ARMOR_HITS", Env.play.GetArmorRemainingHits(armorRef));

			_plate.ArmorGroup.SetActive(true);
			_plate.CountableAmounts.gameObject.SetActive(false);
		}

		public void Refresh()
		{
			_plate.OwnedPlate.SetActive(Env.play.rules.gameState.Inventory.HasArmor(_sItem.item.id));
		}

		public void Buy(StoreItemRef storeItem, CountableItemType currency, long price, bool withConversion)
		{
			Env.play.BuyArmor(storeItem, currency, price, withConversion);

			Env.play.EquipItem(_sItem.item.id);
		}

		public Transform IconOffset
		{
			get
			{
				return _plate.ArmorOffset;
			}
		}

		private BigItemPlate _plate;
		private StoreItemRef _sItem;
	}
}
