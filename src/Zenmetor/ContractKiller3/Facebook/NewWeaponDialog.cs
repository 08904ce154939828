using System;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Facebook
{
	/// <summary>
	/// Shows a weapon the player just got and offers to share it on Facebook; onShared tells whether
	/// it was shared (false when the player just closes the dialog).
	/// </summary>
	public class NewWeaponDialog : NewItemShareDialog
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewWeaponDialog";

		public StoreItemIcon Icon;
		public BaseWeaponPlate IconSelector;
		public ItemStarsPlate StarsPlate;
		public LabelLocalization Name;
		public LabelLocalization Power;

		public static NewWeaponDialog Create(PlayerWeaponRef weapon, Action<bool> onShared)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewWeaponDialog;
			if (dialog == null)
			{
				return null;
			}

			UIUtil.InitItemIconWithStoreItem(dialog.Icon, Env.play.GetStoreItemFor(weapon), null);
			dialog.IconSelector.Init(weapon.Get_type());
			dialog.StarsPlate.SetCount(weapon);
			dialog.Name.nonLocalizedText = Strings.GetString(weapon.lid);
			dialog.Power.nonLocalizedText = weapon.power.ToShortString();

			dialog.InitShare(ShareAdapter.ShareWeapon(weapon), onShared);
			return dialog;
		}
	}
}
