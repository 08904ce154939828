/*
 * Store plate for an item that is made from craft parts. When the player already holds enough
 * ingredients it shows the can-craft badge; otherwise it shows the parts panel with held and
 * required counts. The panel background turns orange when the store can redirect the player to a
 * place where the missing parts can be obtained.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;
using System.Linq;

namespace Zenmetor.ContractKiller3
{
    public class CraftableItemPlate : StoreItemPlate
    {
		public GameObject CanBeCraftedNowBadge;
		public LabelLocalization CraftPartsLabel;
		public GameObject CraftParts;
		public UISprite PartsBack;

        public Color PartsBackColorGrey = UIUtil.ColorRGBA255(92, 98, 96, 255);
        public Color PartsBackColorOrange = UIUtil.ColorRGBA255(111, 89, 0, 255);

        public static CraftableItemPlate Create()
        {
            return Create<CraftableItemPlate>("GUI/Menu/Prefabs/Store/CraftableItemPlate");
        }

        protected override void UpdateContent()
        {
			base.UpdateContent();

            bool isEnoughIngridients = Env.store.IsEnoughIngredients(Item.craftRecipe);

            // The badge and the parts panel are toggled as opposites, so exactly one of them is
            // visible.
            CanBeCraftedNowBadge.SetActive(isEnoughIngridients);
			CraftParts.SetActive(!isEnoughIngridients);
	
			long have_iigredients = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
			int required_ingredients = Env.play.GetSumIngedientsCount(Item.craftRecipe);

            // Caps the held count at the requirement, so holding 12 of 10 parts reads as 10 of 10.
            have_iigredients = (long)Mathf.Min(have_iigredients, required_ingredients);

			CraftPartsLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat( "LID_CRAFT_PARTS_COUNT", have_iigredients, required_ingredients);

            // activeSelf reflects the SetActive call above, so the background is only recolored
            // while the parts panel is shown.
            if (CraftParts.activeSelf)
            {
                string labelId;
                System.Action goToAction;

                // Only the bool result of GetRedirectInfo is used here; the label id and the
                // action it returns are discarded.
                PartsBack.color = StoreScreenContent.GetRedirectInfo(Item, out labelId, out goToAction) ? PartsBackColorOrange : PartsBackColorGrey;
            }
        }
    }
}
