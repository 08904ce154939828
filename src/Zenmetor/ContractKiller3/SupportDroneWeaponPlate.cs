/*
 * Fills the UI plate for one support drone weapon slot. Init resets the plate and then shows
 * exactly one block. A locked slot shows the drone level that unlocks it. An empty slot shows the
 * empty block. An equipped slot shows the icon, stars and power, and only this case stores an
 * upgrade action. OnStore opens the store on this slot's weapon category.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Linq;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class SupportDroneWeaponPlate : UIElement
	{
		public LabelLocalization SlotName;
		public StoreItemIcon Icon;

		public ItemStarsPlate StarsPlate;

		public GameObject WeaponBlock;
		public GameObject EmptyBlock;
		public GameObject LockedBlock;

		public LabelLocalization LockedDroneLevel;

		public LabelLocalization PowerLabel;
		public UnityEngine.Color PowerColor;
		public UnityEngine.Color UpgradedPowerColor;

		public UISprite SlotNameBackground;
		public Color SlotNameEquippedFrontColor;
		public Color SlotNameEquippedBackColor;

		private Action _onUpgrade;

		private SupportDroneWeaponSlotRef _slotRef;

		public static SupportDroneWeaponPlate Create()
		{
			return Create<SupportDroneWeaponPlate>("GUI/Menu/Prefabs/SupportDroneWeaponPlate");
		}

		public override bool IsCached()
		{
			return false;
		}

		public void Init(SupportDroneWeaponSlotRef slotRef)
		{
			_slotRef = slotRef;
			SlotName.nonLocalizedText = Strings.GetString(slotRef.lid);

		    WeaponBlock.SetActive(false);
		    EmptyBlock.SetActive(false);

		    LockedBlock.SetActive(false);

		    // Cleared so that locked and empty plates have no upgrade action.
		    _onUpgrade = null;

		    bool isDroneWeaponSlotAvailable = Env.play.rules.IsDroneWeaponSlotAvailable(slotRef.weapon_type);
			if (!isDroneWeaponSlotAvailable)
			{
                LockedBlock.SetActive(true);

                SupportDroneData64 droneData = Env.play.rules.gameState.Inventory.GetSupportDrone();
			    // Picks the lowest level of the player's current drone that has at least this
			    // slot's number of weapon slots. For example, with levels 1 to 4 having 1, 1, 2
			    // and 3 slots, slot 2 unlocks at level 3.
			    SupportDroneLevelRef nextLevelRef = ((IReference)Env.play.reference).GetAll<SupportDroneLevelRef>().Where(d => d.item_id == droneData.Id && d.weapon_slots >= slotRef.slot_number)
			        .OrderBy(d => d.level).FirstOrDefault();
                LockedDroneLevel.nonLocalizedText = Strings.GetStringFormat("LID_LOCK_LEVEL", nextLevelRef.level);
                return;
            }

			SupportDroneWeaponRef weapon = Env.play.rules.GetEquippedSupportDroneWeaponByType(slotRef.weapon_type);
			if (weapon == null)
			{
				EmptyBlock.SetActive(true);
				return;
			}

		    int weaponInventoryIndex = Env.play.rules.GetEquippedSupportDroneWeaponDataByType(slotRef.weapon_type).Inventory_index;

			WeaponBlock.SetActive(true);
			UIUtil.InitItemIconWithStoreItem(Icon, Env.play.GetStoreItemFor(weapon));
			StarsPlate.SetCount(weapon);
			PowerLabel.nonLocalizedText = UIUtil.ToShortString(Env.play.GetShownPower(weapon, weaponInventoryIndex));
		    // The upgraded colour is used only when this weapon instance, identified by id and
		    // inventory index, is upgraded.
		    PowerLabel.label.color = !Env.play.IsWeaponUpgraded(weapon.id, weaponInventoryIndex)
		        ? PowerColor
		        : UpgradedPowerColor;

			SlotNameBackground.color = SlotNameEquippedBackColor;
		    SlotName.label.color = SlotNameEquippedFrontColor;

			// Captures the weapon and its inventory index so that the upgrade screen opens on this
			// exact instance.
			_onUpgrade = () => ScreensManager.Instance.SwitchTo<SupportDroneWeaponScreen>(s => (s as SupportDroneWeaponScreen).Init(weapon, weaponInventoryIndex));
		}

		public SupportDroneWeaponSlotRef WeaponSlotRef
		{
			get { return _slotRef; }
		}

		public void OnUpgrade()
		{
			LangUtils.InvokeEvent(_onUpgrade);
		}

		public void OnStore()
		{
			// The category id is the weapon_type enum name with a "drone_weapons_" prefix.
			string categoryId = "drone_weapons_" + _slotRef.weapon_type.ToString();
			ScreensManager.Instance.SwitchTo<StoreScreen>(s => StoreScreen.SetupAsSupportDroneWeapons(categoryId, _slotRef));
		}

		/// <summary>
		/// Orders two store items by shown power, ascending, so it can serve as a sort comparison.
		/// </summary>
		public int CompareWeaponsByWower(StoreItemRef item1, StoreItemRef item2)
		{
			return Env.play.GetShownPower(item1.item, item1.inventoryIndex).CompareTo(Env.play.GetShownPower(item2.item, item2.inventoryIndex));
		}
	}
}
