/*
 * Store plate for a clan map that shows its equipped or owned state, a purchase lock, its name
 * and, for craftable maps, how many craft parts are held against the number needed. UpdateContent
 * draws the state from the clan inventory and the store. RefreshSale draws the sale badge and its
 * countdown. Both pass through GetPurchaseItem, which swaps in a buyable craft part for a
 * craftable map that is neither owned nor craftable yet, so the lock and the badge then describe
 * that part rather than the map.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class ClanMapItemPlate : StoreItemPlate
    {
        /// <summary>
        /// Border tints: the gold one marks maps that have a craft recipe, the blue one marks all
        /// other maps.
        /// </summary>
        public Color BorderButtonColorRegular = UIUtil.ColorRGBA255(60, 156, 198, 255);
        public Color BorderButtonColorCrafted = UIUtil.ColorRGBA255(255, 195, 0, 255);

        public GameObject Owned;
        public GameObject Equipped;

        public GameObject Locked;

        public UIButton BorderButton;
        public Color UnequippablePowerColor;

        public LabelLocalization NameLabel;

        public GameObject CraftBlock;

        public GameObject CanBeCraftedNowBadge;
        public LabelLocalization CraftPartsLabel;
        public GameObject CraftParts;

        public static ClanMapItemPlate Create()
        {
            return Create<ClanMapItemPlate>("GUI/Menu/Prefabs/Store/ClanMapItemPlate");
        }

        protected override void UpdateContent()
        {
            base.UpdateContent();

            bool isClanMember = Env.clan.rules.IsInClan();
            // Non-members are checked against a newly created ClanInventoryData, so GetClanState
            // is only called for clan members.
            ClanInventoryData clanInventory = isClanMember ? Env.clan.rules.GetClanState().clanInventory : new ClanInventoryData();

            var id = Item.item.id;
            bool mapFullyOwned = clanInventory.HasBaseMap(id);

            bool equipped = mapFullyOwned && id.Equals(clanInventory.GetEquippedBaseMap());
            Equipped.SetActive(equipped);
            
            // Equipped takes precedence over Owned, so the two markers are never active together.
            Owned.SetActive(equipped ? false : mapFullyOwned);

            bool isEnoughIngridients = Env.store.IsEnoughIngredients(Item.craftRecipe);

            var store_item = GetPurchaseItem(mapFullyOwned, isEnoughIngridients);

            // An owned map never shows the lock, whatever the store reports for the item.
            bool isPurchasingLocked = !mapFullyOwned && Env.store.IsPurchaisingLocked(store_item);
            Locked.SetActive(isPurchasingLocked);
            
            NameLabel.nonLocalizedText = Env.play.GetLocalizedName(Item);

            bool isCraftable = Item.craftRecipe != null;
            BorderButton.defaultColor = isCraftable ? BorderButtonColorCrafted : BorderButtonColorRegular;

            // The craft block is hidden once the map is owned, even though the counts below are
            // still updated.
            CraftBlock.SetActive(!mapFullyOwned && (Item.craftRecipe != null));

            if (Item.craftRecipe != null)
            {
                CanBeCraftedNowBadge.SetActive(isEnoughIngridients);
                CraftParts.SetActive(!isEnoughIngridients);

                long have_iigredients = Env.play.GetAvailableIngredientsCount(Item.craftRecipe);
                int required_ingredients = Env.play.GetSumIngedientsCount(Item.craftRecipe);

                // Caps the held count at the requirement, so holding 7 of 5 parts shows "5/5".
                have_iigredients = (long)Mathf.Min(have_iigredients, required_ingredients);

                CraftPartsLabel.nonLocalizedText = string.Format("{0}/{1}", have_iigredients, required_ingredients);
            }
        }

        /// <summary>
        /// Returns the map's own store item unless the map is not owned, cannot be crafted now and
        /// has a recipe. In that case it looks up the store items for the recipe's first ingredient
        /// in the map's category and returns the first one available for buying, falling back to
        /// the map if there is none.
        /// </summary>
        private StoreItemRef GetPurchaseItem(bool obtain, bool canBeCraftedNow)
        {
            var purchase_item = Item;
            if (!obtain && !canBeCraftedNow && Item.craftRecipe != null)
            {
                var partsForSelling = Env.play.GetStoreItemsInCategoryFor(Env.play.reference.Get<EntityRef>(Item.craftRecipe.ingredients[0].craftPartId), Item.Get_category_id());
                var buyableCraftPart = partsForSelling.Find(si => Env.play.IsCraftPartStoreItemAvailableForBuy(si));
                if (buyableCraftPart != null)
                {
                    purchase_item = buyableCraftPart;
                }
            }

            return purchase_item;
        }

        public override void RefreshSale()
        {
            var itemId = Item.item.id;
            bool isClanMember = Env.clan.rules.IsInClan();
            ClanInventoryData clanInventory = isClanMember ? Env.clan.rules.GetClanState().clanInventory : new ClanInventoryData();

            bool mapFullyOwned = clanInventory.HasBaseMap(itemId);
            bool canBeCraftedNow = Env.store.CanBeCraftedNow(Item);

            var store_item = GetPurchaseItem(mapFullyOwned, canBeCraftedNow);

            // -1 means no countdown; it stays at -1 unless an active price patch below supplies an
            // end time.
            _timerSeconds = -1;
            _isOnSale = Env.play.IsOnSale(store_item.item, store_item.item, store_item);
            _isWithBadge = Env.play.IsWithItemBadge(store_item.item, store_item.item, store_item);

            if (Badge == null)
                return; // to avoid error when close Download Popup
            
            // A map that can be crafted now gets an empty badge, as does an item with neither a
            // sale nor a badge.
            if (canBeCraftedNow || (!_isOnSale && !_isWithBadge))
            {
                Badge.Refresh(null, null, null);
                return;
            }

            var badge_text_localization_id = store_item.Get_lid_badge_text();
            var text = string.IsNullOrEmpty(badge_text_localization_id) ? string.Empty : Zenmetor.Localization.Strings.GetStringFormat(badge_text_localization_id, store_item.Get_sale_percent());
            var badge_color = store_item.Get_badge_color();
            var badge_text_color = store_item.Get_badge_text_color();

            Badge.Refresh(text, badge_color, badge_text_color);
            // MaxValue means no end date was found. Each active price patch for the SC, HC or TC
            // price pulls it down to the earliest end time.
            var expires = System.DateTime.MaxValue;
            {
                var active_patch = Env.play.reference.GetPatchForProperty(store_item.id, "new_price_SC");
                if (active_patch != null)
                {
                    expires = active_patch.timeRange.end;
                }
            }
            {
                var active_patch = Env.play.reference.GetPatchForProperty(store_item.id, "new_price_HC");
                if (active_patch != null)
                {
                    expires = LangUtils.GetEarliestDateTime(expires, active_patch.timeRange.end);
                }
            }
            {
                var active_patch = Env.play.reference.GetPatchForProperty(store_item.id, "new_price_TC");
                if (active_patch != null)
                {
                    expires = LangUtils.GetEarliestDateTime(expires, active_patch.timeRange.end);
                }
            }

            bool haveDate = expires != System.DateTime.MaxValue;
            if (haveDate)
            {
                // The overrides delta shifts the end time before the server's current UTC time is
                // subtracted; for example, an end two hours away with a zero delta gives 7200
                // seconds.
                var timerSeconds = (expires + Env.overrides.Delta - Env.serverTime.UtcNow);
                _timerSeconds = timerSeconds.TotalSeconds;
            }

            // The timer is shown only when at least one price patch supplied an end time.
            Badge.Timer.gameObject.SetActive(haveDate);
        }

    }
}
