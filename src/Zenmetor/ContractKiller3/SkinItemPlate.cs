/*
 * Extends the store plate for body skins. After the base content update, it reads the inventory to
 * toggle the equipped, owned and locked markers, and tints the border for skins that have a craft
 * recipe. For such skins that are not owned yet, it shows either a ready-to-craft badge or a parts
 * counter. The counter's background colour depends on whether StoreScreenContent offers a
 * redirect.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
	public class SkinItemPlate : StoreItemPlate
	{
		public GameObject Owned;
		public GameObject Equipped;
		public GameObject Locked;

		public UIButton BorderButton;
		public Color BorderButtonColorRegular = UIUtil.ColorRGBA255 (60, 156, 198, 255);
		public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255 (255, 195, 0, 255);

		public Color UnequippablePowerColor;
		public GameObject CanBeCraftedNowBadge;

		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;

		public UISprite PartsBack;

		public Color PartsBackColorGrey  = UIUtil.ColorRGBA255 (92, 98, 96, 255);
		public Color PartsBackColorOrange = UIUtil.ColorRGBA255 (111, 89, 0, 255);

		public static SkinItemPlate Create ()
		{
			return UIElement.Create<SkinItemPlate>("GUI/Menu/Prefabs/Store/SkinItemPlate");
		}

		protected override void UpdateContent()
		{
			base.UpdateContent ();

			InventoryData inventory = Env.play.rules.gameState.Inventory;
			string itemId = Item.item.id;
			bool owned = inventory.HasBodySkin(itemId);
			bool equipped = string.Equals(inventory.GetEquippedBodySkin(), itemId);
			var part = Item.craftRecipe != null;

			Equipped.SetActive(equipped);
			// Equipped takes precedence, so an equipped skin shows only the Equipped marker.
			Owned.SetActive(!equipped && owned);
			// A skin with a craft recipe is never shown as locked, even when purchasing is locked.
			bool locked = !owned && Env.store.IsPurchaisingLocked(Item) && !part;
			Locked.SetActive(locked);

			BorderButton.defaultColor = part ? BorderButtonColorCrafted : BorderButtonColorRegular;

			CanBeCraftedNowBadge.SetActive(false);
			CraftParts.SetActive(false);
			if (part && !owned)
			{
				var hasIngredients = Env.store.IsEnoughIngredients(Item.craftRecipe);
				CanBeCraftedNowBadge.SetActive(hasIngredients);
				CraftParts.SetActive(!hasIngredients);
				long count = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
				int max = Env.play.GetSumIngedientsCount(Item.craftRecipe);
				// The available count is capped at the recipe total, so 7 parts available out of 5
				// needed displays as 5 and 5.
				count = (long)Mathf.Min(count, max);
				CraftPartsLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_CRAFT_PARTS_COUNT", count, max);

				if (CraftParts.activeSelf)
				{
					string redirectText;
					System.Action callback;
					// Only whether a redirect exists matters here: orange when one is offered,
					// grey otherwise. The background is set only while the parts counter is
					// visible.
					if (StoreScreenContent.GetRedirectInfo(Item, out redirectText, out callback))
					{
						PartsBack.color = PartsBackColorOrange;
					}
					else
					{
						PartsBack.color = PartsBackColorGrey;
					}
				}
			}
		}
	}
}
