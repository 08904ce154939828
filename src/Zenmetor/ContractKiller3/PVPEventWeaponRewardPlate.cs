/*
 * Shows a place-range reward row for a single weapon. The base Init sets the places and colours,
 * and then the weapon's name, type, power, icon and stars are filled in.
 */
using UnityEngine;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventWeaponRewardPlate : PVPEventPlaceRewardPlate
	{
		public LabelLocalization NameLabel;
		public LabelLocalization TypeLabel;
		public LabelLocalization PowerLabel;
		public StoreItemIcon Icon;
		public ItemStarsPlate StarsPlate;
		
		public void Init(PlayerWeaponRef weapon, StoreItemRef storeItem, long placeFrom, long placeTo, State eventState, UIScrollView scrollView)
		{
			Init (placeFrom, placeTo, eventState, scrollView);

			NameLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(weapon.lid);
			TypeLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(Env.play.GetWeaponTypeLid(weapon.Get_type()));
			// Power is written in the short numeric form from UIUtil, not in full digits.
			PowerLabel.nonLocalizedText = UIUtil.ToShortString(weapon.power);
			UIUtil.InitItemIconWithStoreItem(Icon, storeItem);
			StarsPlate.SetCount(weapon);
		}
	}
}
