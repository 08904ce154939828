/*
 * Reward plate for a VIP event weapon. Init fills the base reward state and then the icon, weapon
 * type, name, stars and amount, switching to the exclusive layout and badge when flagged. Tapping
 * details opens a dialog for the same store item.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	[RequireComponent(typeof (UIPositionsSwitcher))]
	public class VIPEventWeaponRewardPlate : VIPEventRewardPlate
	{
		public StoreItemIcon Icon;

		public GameObject ExclusiveBadge;

		public BaseWeaponPlate IconSelector;

		public LabelLocalization NameLabel;

		public ItemStarsPlate StarsPlate;

		public UIDragScrollView DragScrollView;

		public LabelLocalization AdditionalLabel;

		private Model.StoreItemRef _storeItem;

		private bool _exclusive;

		public void Init(Model.PlayerWeaponRef weapon, Model.StoreItemRef storeItem, bool exclusive, bool obtained, string badgeLid, long hc, UIScrollView scrollView)
		{
			Init(obtained, badgeLid, hc, scrollView);

			_storeItem = storeItem;
			_exclusive = exclusive;

			GetComponent<UIPositionsSwitcher>().SetPositionNumber(exclusive ? 1 : 0);

			// Drags on the plate scroll the list that contains it.
			DragScrollView.scrollView = scrollView;

			UIUtil.InitItemIconWithStoreItem(Icon, _storeItem, null);
			IconSelector.Init(weapon.Get_type());
			ExclusiveBadge.SetActive(exclusive);

			var amount = storeItem.Get_amount();
			// Amounts of 1 or less show nothing, while an amount of 3 shows "X 3".
			AdditionalLabel.nonLocalizedText = amount <= 1 ? string.Empty : "X " + amount;

			NameLabel.nonLocalizedText = Strings.GetString(weapon.lid);
			StarsPlate.SetCount(weapon);
		}

		public void OnDetailsTapped()
		{
			VIPEventWeaponDetailsDialog.Create(_storeItem, _exclusive);
		}
	}
}
