/*
 * Fills a store plate for a trap. The icon comes from the store item, and the level comes from the
 * rules' trap level. The Upgraded marker follows HasTrapEvolving, the Owned marker is always
 * hidden, and the regular glow and border colours are always applied.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3 {
	public class TrapItemPlate : StoreItemPlate {
		public GameObject Owned;
		public GameObject Upgraded;
		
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

		public static TrapItemPlate Create() {
			return Create<TrapItemPlate>("GUI/Menu/Prefabs/Store/TrapItemPlate");
		}

		public override void IconInit() {
			UIUtil.InitItemIconWithStoreItem(Icon, Item);
		}

		/// <summary>
		/// Runs the base update first, then overrides the markers and colours for traps.
		/// </summary>
		protected override void UpdateContent() {
			base.UpdateContent();

			TrapRef trapRef = Item.item as TrapRef;

			bool alreadyIsUpgraded = Env.play.HasTrapEvolving(trapRef);
			Upgraded.SetActive(alreadyIsUpgraded);
			Owned.SetActive(false);
			
			Glow1.color = Glow1ColorRegular;
			Glow2.color = Glow2ColorRegular;
			BorderButton.defaultColor = BorderButtonColorRegular;
		}

		protected override int GetItemLevel()
		{
			TrapRef trapRef = Item.item as TrapRef;
			return Env.play.rules.GetTrapLevel(trapRef);
		}
	}
}
