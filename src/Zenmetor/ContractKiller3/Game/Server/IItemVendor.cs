using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server{
	/// <summary>
	/// Store and crafting rules for buying, crafting and adding items to the inventory.
	/// </summary>
	public interface IItemVendor{
        /*
         * Adds item to inventory and substracts item's price in transaction
         */
        bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride);

        /*
         * Checks if won item can be added to inventory. It can be weapons char from mystery box, or unlocked weapons in Endless mode
         */
        bool CanAddItem(string id, string mainItemId);

		/*
		 * Checks can player buy item or not
		 * buyingItem - item to check
		 * mainItem - main item in item path if exist. if not exist will be null
         * sItem - store item that will be used to buy (item have to be in store item's item path or equivalent replacment)
		 */
		bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel);

		/*
		 * Checks can player buy item
		 * price is -1 if item is not available to buy
		 */
		bool CanBuyItem(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef);

        //false is returned if there are not enough ingredients
        bool CanCraftItem(EntityRef itemRef);

        //checks item count for the given recipe
        bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe);

        //substracts ingredients from inventory only
        void ConsumeIngredientByRecipe(CraftRecipeRef recipe);

        //returns "-1" when we haven't got given ingredients at all
        long GetCountOfIngredients(CraftRecipeRef recipe);

        //gets amount of any countable item in the inventory
        long GetCountableItemCount(string id);

        /*
         *  Checks if buying store item is locked by limit.
         * For ex. this rule prevents us from infinitely purchasing armor in the lower tier upgrade store.
         */
        bool IsPurchaisingLocked(StoreItemRef item);
        /// <summary>
        /// Whether the item can be used now.
        /// </summary>
        bool IsItemAvailable(EntityRef item);
        /// <summary>
        /// inventoryIndex is the slot the item would go into.
        /// </summary>
        bool CanItemBeEquipped(string id, int inventoryIndex);
	}
}
