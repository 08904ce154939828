/*
 * Confirms a purchase with a modal that shows the item's localized name and icon. Currencies and
 * countable items also get an amount label pinned to the icon's sprite, while other items show the
 * durables message. AndroidCreate is a coroutine that waits until the rules are loaded and the
 * game is in the main menu before creating the dialog.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Collections;

	public class IAPPurchaisedDialog: ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/IAPPurchaisedDialog";
		const int BG_DEPTH = 5;

		public LabelLocalization Message;
		public StoreItemIcon Icon;
		public LabelLocalization Amount;
		public UnityEngine.GameObject MessageForDurables;

		public static IEnumerator AndroidCreate(string storeItemId)
		{
			while (Env.play.rules == null || !CustomAndroidUtils.isGameLoaded || !CustomAndroidUtils.inMainMenu)
				yield return null;
			Create(storeItemId);
		}

		public static IAPPurchaisedDialog Create(string storeItemId)
		{
			var obj = ModalDialog.CreateFrom(RESOURCE_PATH) as IAPPurchaisedDialog;

			var storeItem = Env.play.reference.Get<Model.StoreItemRef>(storeItemId);
			var item = storeItem.item;
		
			if (item is Model.UpgradeRef)
				return null;

			var name = Env.play.GetLocalizedName(storeItem);
			obj.Message.nonLocalizedText = Localization.Strings.GetStringFormat("LID_YOU_HAVE_PURCHASED", name);
			UIUtil.InitItemIconWithStoreItem(obj.Icon, storeItem);

			var isCurrency = item is Model.CurrencyRef || item is Model.ICountableRef;
			if (isCurrency)
			{
				var sprite = obj.Icon.GetComponentInChildren<UIWidget>();
				if (sprite != null)
				{
					var offset = UnityEngine.Vector3.zero;
					// A 64 by 64 sprite gives an offset of (32, -32): half its width right and
					// half its height down from the sprite's local origin.
					offset.x += sprite.width/2;
					offset.y -= sprite.height/2;
					obj.Amount.transform.parent = sprite.transform;
					obj.Amount.transform.localPosition = offset;
				}
				obj.Amount.nonLocalizedText = storeItem.Get_amount().ToString();
			}
			obj.Amount.gameObject.SetActive(isCurrency);
			obj.MessageForDurables.SetActive(!isCurrency);

			obj.Init();
			return obj;
		}
	}
}
