using System;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Shows an outfit the player just got and offers to share it on Facebook; onShared tells whether
	/// it was shared (false when the player just closes the dialog).
	/// </summary>
	public class NewPlayerSkinDialog : NewItemShareDialog
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewPlayerSkinDialog";

		public StoreItemIcon Icon;
		public LabelLocalization Name;
		public LabelLocalization Description;

		public static NewPlayerSkinDialog Create(PlayerBodySkinRef skin, Action<bool> onShared)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewPlayerSkinDialog;
			if (dialog == null)
			{
				return null;
			}

			StoreItemRef storeItem = skin != null ? Env.play.GetStoreItemFor(skin) : null;
			if (storeItem != null)
			{
				UIUtil.InitItemIconWithStoreItem(dialog.Icon, storeItem, null);
				dialog.Name.nonLocalizedText = Env.play.GetLocalizedName(storeItem);
			}
			dialog.Description.nonLocalizedText = skin != null ? Strings.GetString(skin.lid_description) : string.Empty;

			dialog.InitShare(ShareAdapter.SharePlayerSkin(skin), onShared);
			return dialog;
		}
	}
}
