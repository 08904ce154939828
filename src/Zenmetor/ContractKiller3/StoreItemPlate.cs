/*
 * Fills in the shared parts of a store plate. Init sets up the icon after the base init. Refresh
 * updates power, level and stars through UpdateContent before the base refresh runs. Power and
 * level come from overridable getters that read support drone weapons per inventory slot.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Base class for plate inside store
	/// Has basic textures to show item, power, stars
	/// </summary>
	public abstract class StoreItemPlate : BaseItemPlate
	{
		public GameObject Power;
		public LabelLocalization PowerLabelLocalization;
		public UILabel PowerLabel;

		public GameObject Level;
		public LabelLocalization LevelLabelLocalization;
		public UILabel LevelLabel;

		public Color PowerColor;
		public Color UpgradedPowerColor;

		public StoreItemIcon Icon;
		public ItemStarsPlate StarsPlate;


		public override bool IsCached ()
		{
			return false;
		}

		public virtual void IconInit ()
		{
			UIUtil.InitItemIconWithStoreItem (Icon, Item, null);
		}

		public override void Init (StoreItemRef itemRef, int level)
		{
			base.Init (itemRef, level);

			IconInit ();
		}

		public override void Refresh ()
		{
			UpdateContent ();

			base.Refresh ();
		}


		protected virtual void UpdateContent ()
		{
			string itemId = Item.item.id;
			EntityRef itemRef = Env.play.reference.Get<EntityRef> (itemId);

			long power = GetItemPower();
			int level = GetItemLevel();

			// A power of 0 or less hides the power block. The label takes the upgraded colour when
			// the weapon at this inventory index is upgraded.
			Power.SetActive (power > 0);
			if (power > 0)
			{
				PowerLabel.color = Env.play.IsWeaponUpgraded(itemId, Item.inventoryIndex) ? UpgradedPowerColor : PowerColor;
				PowerLabelLocalization.nonLocalizedText = UIUtil.ToShortString(power);
			}

			// The level widgets are optional in the prefab. Level 1 uses the normal colour; level
			// 2 and above use the upgraded colour.
			if (Level != null)
			{
				Level.SetActive(level > 0);
				if (level > 0)
				{
					LevelLabel.color = level > 1 ? UpgradedPowerColor : PowerColor;
					LevelLabelLocalization.nonLocalizedText = UIUtil.ToShortString(level);
				}
			}

			StarsPlate.SetCount (itemRef);
		}

		protected virtual int GetItemLevel()
		{
			// Only support drone weapons report a level. Every other item returns 0, which hides
			// the level block.
			int level = 0;

			if (Item.item is SupportDroneWeaponRef)
			{
				level = Env.play.rules.GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(Item.item, Item.inventoryIndex).level;
			}
			return level;
		}

		protected virtual long GetItemPower()
		{
			long power = 0;

			if (Item.item is SupportDroneWeaponRef)
			{
				power = Env.play.GetShownPower(Item.item as SupportDroneWeaponRef, Item.inventoryIndex);
			}
			else
			{
				power = Env.play.GetShownPower(Item.item);
			}

			return power;
		}

		public override void Clear ()
		{
			base.Clear ();

			// Destroys the spawned icon object only; the StoreItemIcon component itself stays.
			if (Icon != null)
			{
				if (Icon.Icon != null)
				{
					UnityEngine.Object.Destroy(Icon.Icon);
				}
			}
		}
	}
}
