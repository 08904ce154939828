using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Controllers;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3.Facebook
{
	/// <summary>
	/// Shows a weapon the player just got and offers to share it on Facebook; onShared tells whether
	/// it was shared (false when the player just closes the dialog).
	/// </summary>
	public class NewWeaponDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewWeaponDialog";

		public StoreItemIcon Icon;
		public BaseWeaponPlate IconSelector;
		public ItemStarsPlate StarsPlate;
		public LabelLocalization Name;
		public LabelLocalization Power;
		public GameObject ShareButton;

		private Story _story;
		private Action<bool> _onShared;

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

			dialog._story = ShareAdapter.ShareWeapon(weapon);
			dialog._onShared = onShared;
			// Sharing is offered only when there is a story to share.
			dialog.ShareButton.SetActive(dialog._story != null);

			dialog.Init();
			return dialog;
		}

		public void OnShare()
		{
			Action<bool> onShared = _onShared;
			Story story = _story;
			_onShared = null;
			Destroy();
			Env.fb.ShareWithDialog(story, onShared);
		}

		public void OnClose()
		{
			Action<bool> onShared = _onShared;
			_onShared = null;
			Destroy();
			onShared.InvokeEvent(false);
		}
	}
}
