/*
 * Store plate for a body skin whose equip and buy buttons stay hidden until the skin's asset pack
 * is up to date. Init clears that flag, fills the base plate and loads the icon. Once the icon
 * loads, the download manager reports pack changes, and a ready pack enables the buttons and
 * refreshes. Each Refresh rebuilds the content, including a new hard-currency buy button, before
 * the base updates the sale badge. Buying goes through TryToBuy, then equips the skin when allowed
 * and announces the purchase.
 */
using DLC;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BodySkinItemPlate : BaseItemPlate
	{
		public GameObject Owned;
		public GameObject Equipped;
		public GameObject Locked;
		public DLCDownloadManager DownloadManager;
		public StoreItemIcon Icon;
		public LabelLocalization NameLabelLocalization;
		public Transform buttonsParent;
		public GameObject equipButton;

		private StoreBuyButton _buyButton;
		bool _buttonsAvailable = false;

		public static BodySkinItemPlate Create()
		{
			return Create<BodySkinItemPlate>("GUI/Menu/Prefabs/Store/BodySkinItemPlate");
		}

		public override void Init( StoreItemRef itemRef, int level )
		{
			// Cleared before base.Init, so its Refresh shows no buttons while the pack may not be
			// ready.
			_buttonsAvailable = false;

			base.Init(itemRef, level);

			DownloadManager.gameObject.SetActive( false );
			UIUtil.InitItemIconWithStoreItem(Icon, itemRef, OnIconLoaded);
		}

		public override void Refresh()
		{
			UpdateContent();

			base.Refresh();
		}

		public void EquipIfPossible()
		{
			bool canBeEquipped = Env.play.rules.gameState.Inventory.CanBodySkinBeEquipped(Item.item.id);

			if(canBeEquipped)
			{
				Env.play.EquipItem(Item.item.id);
			}

			Refresh();
		}

		private void OnIconLoaded(GameObject icon)
		{
			DownloadManager.gameObject.SetActive( true );
			// Items that are not packs pass a null pack id.
			DownloadManager.Init( OnDLCStateChanged, ((Item.item as IPackRef) == null) ? null : ((Item.item as IPackRef).pack_id ) );
			// Checks the status once right away, so a pack that is already current enables the
			// buttons without waiting for a change.
			OnDLCStateChanged();
		}

		private void OnDLCStateChanged()
		{
			AssetBundlePack.Status status = DLCDownloadManager.GetItemPackStatus( Item.item );
			if( status == AssetBundlePack.Status.UpToDate )
			{
				DownloadManager.gameObject.SetActive( false );
				_buttonsAvailable = true;
				Refresh();
			}
		}

		protected virtual void UpdateContent()
		{
			var inventory = Env.play.rules.gameState.Inventory;
			string id = Item.item.id;

			bool has = inventory.HasBodySkin(id);
			bool equiped = string.Equals(inventory.GetEquippedBodySkin(), id);

			Equipped.SetActive(equiped);
			Owned.SetActive(!equiped && has);
			equipButton.SetActive(_buttonsAvailable && !equiped && has);

			// The buy button is destroyed and recreated on every refresh, so its price and locks
			// follow current data.
			if(_buyButton != null)
			{
				DestroyImmediate(_buyButton.gameObject);
			}

			// A button is offered only for an unowned skin that the store allows to be bought, and
			// only in hard currency.
			if(_buttonsAvailable && !has && Env.store.CanBeBought(Item, true))
			{
				_buyButton = StoreBuyButton.CreateButton(
					buttonsParent,
					CountableItemType.hc,
					Item.Get_price_HC(),
					Item.Get_level_lock_HC(),
					Item.Get_clan_level_lock_HC(),
					() => OnBuy(CountableItemType.hc, Item.Get_price_HC()));
			}

			// The lock overlay applies only to skins that are not owned yet.
			bool locked = !has && Env.store.IsPurchaisingLocked(Item);
			Locked.SetActive(locked);
			NameLabelLocalization.nonLocalizedText = Zenmetor.Localization.Strings.GetString(Item.lid);
		}

		protected void OnBuy(CountableItemType currency, long price)
		{
			Env.play.TryToBuy(Item, currency, price, true, Buy);
		}

		protected void Buy(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
		{
			Env.play.BuyBodySkin(item, currency, price, withConversion);
			// Equips the new skin when the inventory allows it, which also refreshes the plate.
			EquipIfPossible();

			GameMessenger.Get<MessageItemBought>().Send(item.id, CountableItem.id(currency));

			Refresh();
		}
	}
}
