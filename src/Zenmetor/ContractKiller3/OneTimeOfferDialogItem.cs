/*
 * Shows a one-time offer for a single store item, either a weapon or a countable, and routes the
 * buy button to the matching purchase path. Create sets the trial layout, fills content through
 * SetOffer and only then calls Init; after either purchase the dialog closes.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class OneTimeOfferDialogItem : OneTimeOfferDialogBase
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/OneTimeOfferDialogItem";

		public PurchasableItemPlate Plate;
		public StoreItemIcon        Icon;
		public LabelLocalization    Name;
		public GameObject           Weapon;
		public LabelLocalization    Power;
		public GameObject           Consumable;
		public LabelLocalization    Amount;
		public LabelLocalization    Message;
		public GameObject           Trial;
		public ItemStarsPlate       StarsPlate;
		
		public UIPositionsSwitcher	PositionsSwitcher;

		public static OneTimeOfferDialogItem Create(OneTimeOfferRef offer, bool trial)
		{
			OneTimeOfferDialogItem dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as OneTimeOfferDialogItem;
			// Trial offers use layout position 1, all others position 0.
			dialog.PositionsSwitcher.SetPositionNumber(trial ? 1 : 0);
			dialog.Trial.SetActive(trial);
			dialog.SetOffer(offer);
			dialog.Init();
			return dialog;
		}

		private void BuyWeapon(bool withConversion)
		{
			// Analytics gets the offer id, or a fixed label when no offer is set.
			Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_offer == null ? "ITEM_RECOMMENDED_CLICKED" : _offer.id, Plate.Item);
			Env.play.BuyWeapon(Plate.Item, Plate.Currency, Plate.Price, withConversion);
			var weapon = Plate.Item.item as PlayerWeaponRef;
			var category = Env.play.GetStoreCategoryForWeaponType(weapon.Get_type());

			// The weapon is equipped at once only if its downloadable assets are up to date and
			// the store allows equipping it; otherwise the store opens on the weapon's category
			// with the weapon selected.
			if (DLCDownloadManager.GetItemPackStatus(weapon) == DLC.AssetBundlePack.Status.UpToDate &&
				Env.store.CanItemBeEquipped(Plate.Item.item.id, Plate.Item.inventoryIndex))
			{
				Env.play.EquipItem(weapon.id);
			}
			else
			{
				ScreensManager.Instance.SwitchTo<StoreScreen>(
					callback: s => StoreScreen.SetupAsDefault(category.id),
					actionAfterShow: s => ((StoreScreen)s).Select(weapon.id)
				);
			}
			Destroy();
		}

		private void BuyCountable(bool withConversion)
		{
			Env.gameAnalytics.ECO__ITEM_RECOMMENDED_CLICKED(_offer == null ? "ITEM_RECOMMENDED_CLICKED" : _offer.id, Plate.Item);
			Env.play.BuyCountable(Plate.Item, Plate.Currency, Plate.Price, withConversion);
			Destroy();
		}

		protected override void SetOffer(OneTimeOfferRef offer)
		{
			base.SetOffer(offer);

			var item = Env.play.reference.Get<StoreItemRef>(offer.Get_store_item_id());
			var storeItem = item.item;
			UIUtil.InitItemIconWithStoreItem(Icon, item);

			Message.nonLocalizedText = Strings.GetString(offer.Get_lid());

			var weapon = storeItem as PlayerWeaponRef;
			if (weapon != null)
			{
				Plate.Init(item, onBuy: BuyWeapon);
				InitWeapon(weapon);
			}
			else if (storeItem is ICountableRef)
			{
				Plate.Init(item, onBuy: BuyCountable);
				InitCountable(storeItem.id, item.Get_lid());
			}
		}

		private void InitWeapon(PlayerWeaponRef weapon)
		{
			Name.nonLocalizedText = Strings.GetString(weapon.lid);
			Power.nonLocalizedText = UIUtil.ToShortString(weapon.power);
			Weapon.SetActive(true);
			Consumable.SetActive(false);

			StarsPlate.SetCount(weapon);
		}

		private void InitCountable(string id, string lid)
		{
			Name.nonLocalizedText = Strings.GetString(lid);
			// Amount shows how many of this item the player already holds in inventory.
			Amount.nonLocalizedText = Env.play.rules.gameState.Inventory.GetCountableItemCount(id).ToString();
			Consumable.SetActive(true);
			Weapon.SetActive(false);
		}
	}
}
