using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Details of an event reward: the item's icon, name and amount and, for a weapon, its type,
	/// stars and power; exclusive rewards are marked.
	/// </summary>
	public class VIPEventWeaponDetailsDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventWeaponDetailsDialog";

		public StoreItemIcon Icon;
		public LabelLocalization Name;
		public LabelLocalization Amount;
		public GameObject WeaponBlock;
		public BaseWeaponPlate IconSelector;
		public ItemStarsPlate StarsPlate;
		public LabelLocalization Power;
		public GameObject Exclusive;

		public static VIPEventWeaponDetailsDialog Create(StoreItemRef storeItem, bool exclusive)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventWeaponDetailsDialog;
			if (dialog == null)
			{
				return null;
			}

			UIUtil.InitItemIconWithStoreItem(dialog.Icon, storeItem, null);
			dialog.Name.nonLocalizedText = Env.play.GetLocalizedName(storeItem);

			long amount = storeItem.Get_amount();
			// An amount of 1 shows no label, e.g. 5 shows "X5".
			dialog.Amount.gameObject.SetActive(amount > 1);
			dialog.Amount.nonLocalizedText = string.Format("X{0}", amount);

			PlayerWeaponRef weapon = storeItem.item as PlayerWeaponRef;
			dialog.WeaponBlock.SetActive(weapon != null);
			if (weapon != null)
			{
				dialog.IconSelector.Init(weapon.Get_type());
				dialog.StarsPlate.SetCount(weapon);
				dialog.Power.nonLocalizedText = weapon.power.ToShortString();
			}
			dialog.Exclusive.SetActive(exclusive);

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// The ButtonExit of the prefab.
		/// </summary>
		public void OnExit()
		{
			Destroy();
		}
	}
}
