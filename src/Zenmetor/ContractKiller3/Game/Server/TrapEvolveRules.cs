/*
 * Store vendor for traps. Its add, buy and lock checks accept only TrapRef items and answer false
 * for anything else, so StoreRules passes such items on to other vendors. Adding traps and
 * querying their level and count go through PlayRules, and purchases are priced from the trap's
 * evolve reference. Crafting, ingredient and countable-item queries report nothing, and the
 * availability and equip checks always agree, so this vendor never changes sums or vetoes in
 * StoreRules.
 */
using System;
using Zenmetor.ContractKiller3.Model;


namespace Zenmetor.ContractKiller3.Game.Server
{
    public class TrapEvolveRules : IItemVendor
    {
        IReference _reference;
        GameState _gameState;
        PlayRules _playRules;

        public TrapEvolveRules(IReference iReference, PlayRules playRules)
        {
            _reference = iReference;
            _playRules = playRules;
        }

        public void SetGameState(GameState gameState)
        {
            _gameState = gameState;
        }

        /// <summary>
        /// Returns false for non-trap items so that StoreRules tries the next vendor. Otherwise, it
        /// adds storeItem.amount traps through PlayRules and, when withAnalytic is set, reports the
        /// item source to game analytics.
        /// </summary>
        public bool AddStoreItem(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            var item = storeItem.item as TrapRef;

            if (item == null)
                return false;

            _playRules.AddTrap(item, storeItem.amount);

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride, null, null);

            return true;
        }

        /// <summary>
        /// True only when the id resolves to a TrapRef; a null lookup result fails the is check.
        /// </summary>
        public bool CanAddItem(string id, string mainItemId = "")
        {
            var item = _reference.Find<EntityRef>(id);
            if (item is TrapRef)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A trap passes unless shouldCheckLevel is set and IsPurchaisingLocked reports it as
        /// locked.
        /// </summary>
        public bool CanBuyItem(Zenmetor.ContractKiller3.Model.EntityRef buyingItem, Zenmetor.ContractKiller3.Model.EntityRef mainItem, Zenmetor.ContractKiller3.Model.StoreItemRef sItem, bool shouldCheckLevel)
        {
            var trap = buyingItem as TrapRef;
            if (trap == null)
                return false;

            if (shouldCheckLevel && IsPurchaisingLocked(sItem))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs its checks in order: the store item's item must be a trap, a trap level of 0 fails,
        /// and the store item must not be locked. The price for sc, hc or fc must then equal price
        /// exactly, and any other currency fails. Finally, the trap count must reach the evolve's
        /// items count. Example: with an SC price of 500 and an items count of 3, sc with 500 and 3
        /// traps passes, while 2 traps or a price of 499 fails.
        /// </summary>
        public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            var storeItem = _reference.Get<StoreItemRef>(storeItemId);
            var item = storeItem.item as TrapRef;

            if (item == null)
                return false;

            int playerLevel = _playRules.GetTrapLevel(item);

            if (playerLevel == 0)
                return false;

            if (!CanBuyItem(storeItem.item, null, storeItem, true))
                return false;

            var evolve = _playRules.GetEvolveRef( item );

            long itemPrice = 0;
            switch (currency)
            {
                case CountableItemType.sc:
                    itemPrice = evolve.Get_price_SC();
                    break;
                case CountableItemType.hc:
                    itemPrice = evolve.Get_price_HC();
                    break;
                case CountableItemType.fc:
                    itemPrice = evolve.Get_price_FC();
                    break;
                default:
                    return false;
            }

            if (itemPrice != price)
                return false;

            int trapCount = _playRules.GetTrapCount(item);

            if (trapCount < evolve.Get_itemsCount())
                return false;

            return true;
        }

        public bool CanCraftItem(EntityRef itemRef)
        {
            return false;
        }

        public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
        {
            return false;
        }

        public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
        {
        }

        public long GetCountOfIngredients(CraftRecipeRef recipe)
        {
            return 0;
        }

        public long GetCountableItemCount(string id)
        {
            return 0L;
        }
       
        /// <summary>
        /// Locked only when all four currencies, sc, hc, tc and fc, are locked at the player's
        /// level; one open currency leaves the item purchasable. A non-trap item is never locked
        /// here.
        /// </summary>
        public bool IsPurchaisingLocked(Zenmetor.ContractKiller3.Model.StoreItemRef sItem)
        {
            var item = sItem.item as TrapRef;

            if (item == null)
                return false;
            int level = _playRules.GetPlayerLevel();
            return _playRules.IsPurchaisingLocked(sItem, CountableItemType.sc, level) 
                && _playRules.IsPurchaisingLocked(sItem, CountableItemType.hc, level)
                && _playRules.IsPurchaisingLocked(sItem, CountableItemType.tc, level)
                && _playRules.IsPurchaisingLocked(sItem, CountableItemType.fc, level);
        }

        public bool IsItemAvailable(EntityRef item)
        {
            return true;
        }

        public bool CanItemBeEquipped(string id, int inventoryIndex)
        {
            return true;
        }
    }
}
