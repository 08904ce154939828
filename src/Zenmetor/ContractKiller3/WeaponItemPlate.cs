/*
 * Fills a store plate for a weapon. It shows the Equipped or Owned marker, shows the lock only for
 * items that are not owned, and uses orange glow and border colours when the item has a craft
 * recipe. Support drone weapons get a larger icon and their slot name as extra info. An owned but
 * unequipped drone weapon that cannot be equipped gets a distinct power colour.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3 {
	public class WeaponItemPlate : StoreItemPlate {
		public GameObject Owned;
		public GameObject Equipped;
		public GameObject Locked;

		public UISprite Glow1;
		public UISprite Glow2;
		public UIButton BorderButton;

		public Color UnequippablePowerColor;
		public LabelLocalization AdditionalInfo;

		readonly Color Glow1ColorRegular = UIUtil.ColorRGBA255(0, 255, 255, 84);
		public Color Glow2ColorRegular = UIUtil.ColorRGBA255(0, 200, 255, 140);
		public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);

		readonly Color Glow1ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 58);
		readonly Color Glow2ColorCrafted = UIUtil.ColorRGBA255(255, 174, 0, 98);
		public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 0, 255);

		public static WeaponItemPlate Create() {
			return Create<WeaponItemPlate>("GUI/Menu/Prefabs/Store/WeaponItemPlate");
		}

		protected override void UpdateContent() {
			base.UpdateContent();

			InventoryData inventory = Env.play.rules.gameState.Inventory;

			string weaponId = Item.item.id;

			bool isOwned = inventory.HasItem(weaponId, Item.inventoryIndex);
			bool isEquiped = inventory.IsItemEquipped(weaponId, Item.inventoryIndex);
			Equipped.SetActive(isEquiped);
			// Equipped takes precedence, so the Owned marker appears only for owned items that are
			// not equipped.
			Owned.SetActive(isEquiped ? false : isOwned);

			bool isLocked = false;
			// Owned items are never shown as locked, whatever the store's lock state.
			if (!isOwned)
				isLocked = Env.store.IsPurchaisingLocked(Item);
			Locked.SetActive(isLocked);

			bool crafted = Item.craftRecipe != null;
			Glow1.color = crafted ? Glow1ColorCrafted : Glow1ColorRegular;
			Glow2.color = crafted ? Glow2ColorCrafted : Glow2ColorRegular;
			BorderButton.defaultColor = crafted ? BorderButtonColorCrafted : BorderButtonColorRegular;
      
			// Drone weapon icons are scaled to 1.8; other weapons use 1.0.
			Icon.transform.SetLocalScale(Item.item is SupportDroneWeaponRef ? 1.8f : 1.0f);

			if(Item.item is SupportDroneWeaponRef) {
				SupportDroneWeaponRef weapon = Item.item as SupportDroneWeaponRef;
				// Uses the first slot whose weapon type matches this drone weapon.
				SupportDroneWeaponSlotRef slot = ((IReference)Env.play.reference).GetAll<SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == weapon.weapon_type);
				
				AdditionalInfo.nonLocalizedText = Strings.GetString(slot.lid);
			    
				// The recolour applies only to owned, unequipped items when the rules say this
				// inventory index cannot be equipped.
				if (!Env.play.rules.CanSupportDroneWeaponBeEquipped(Item.inventoryIndex) && !isEquiped) {
					if (isOwned) {
						PowerLabel.color = UnequippablePowerColor;
					}
				}
			}
			else {
				AdditionalInfo.nonLocalizedText = string.Empty;
			}
		}
	}
}
