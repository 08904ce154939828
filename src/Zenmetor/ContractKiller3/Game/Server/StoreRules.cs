/*
 * Routes store, crafting and equipping questions to the IItemVendor objects registered through
 * AddItemVendor. Most checks pass if any vendor agrees, IsItemAvailable and CanItemBeEquipped need
 * every vendor to agree, and counts are summed over all vendors. Adding an item goes to the
 * vendors in registration order and stops at the first vendor that accepts it, so that order
 * decides who handles an item that more than one vendor could take. Crafting checks ingredients,
 * consumes them on every vendor, then delivers the item through the same add path.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class StoreRules
    {
        /// <summary>
        /// Filled only by AddItemVendor. With no vendor registered, every any-of check returns
        /// false and every all-of check returns true.
        /// </summary>
        private List<IItemVendor> _itemVendors = new List<IItemVendor>();

#region Buy/Add
        public void AddStoreItemGeneric(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource)
        {
            AddStoreItemGeneric(storeItem, fromIap, withAnalytic, eventSource, null);
        }
        /// <summary>
        /// Returns without action when storeItem is null or when no vendor's CanAddItem accepts its
        /// item id with an empty main item id. Otherwise, each vendor's AddStoreItem is tried until
        /// one returns true; if none does, the item is not added and nothing is reported.
        /// </summary>
        public void AddStoreItemGeneric(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            // Nothing to add?
            if (storeItem == null || !CanBeAdded(storeItem.item.id, string.Empty))
            {
                return;
            }
            
            // Find the vendor that can take the storeItem
            for( int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].AddStoreItem(storeItem, fromIap, withAnalytic, eventSource, sourceOverride))
                {
                    break;
                }
            }
        }

        public bool CanBeAdded(string id, string mainItemId = "")
        {
            for( int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].CanAddItem(id, mainItemId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True if any single vendor reports a lock, so one vendor is enough to block the purchase.
        /// </summary>
        public bool IsPurchaisingLocked(Zenmetor.ContractKiller3.Model.StoreItemRef item)
        {
            for( int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].IsPurchaisingLocked(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shortcut that passes allowConversion as false.
        /// </summary>
        public bool CanBeBought(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            return CanBeBought(storeItemId, itemId, mainItemId, currency, price, false, currentTime, coeffsRef);
        }

        public bool CanBeBought(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].CanBuyItem(storeItemId, itemId, mainItemId, currency, price, allowConversion, currentTime, coeffsRef))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The store item's own item serves as both the buying item and the main item;
        /// shouldCheckLevel defaults to true.
        /// </summary>
        public bool CanBeBought(Zenmetor.ContractKiller3.Model.StoreItemRef sItem, bool shouldCheckLevel = true)
        {
            return CanBeBought(sItem.item, sItem.item, sItem, shouldCheckLevel);
        }

        public bool CanBeBought(Zenmetor.ContractKiller3.Model.EntityRef buyingItem, Zenmetor.ContractKiller3.Model.EntityRef mainItem, Zenmetor.ContractKiller3.Model.StoreItemRef sItem, bool shouldCheckLevel)
        {
            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].CanBuyItem(buyingItem, mainItem, sItem, shouldCheckLevel))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Veto logic: returns false as soon as any vendor reports the item unavailable, and true
        /// only if every vendor agrees.
        /// </summary>
        public bool IsItemAvailable(Zenmetor.ContractKiller3.Model.EntityRef item)
        {
            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (!_itemVendors[i].IsItemAvailable(item))
                {
                    return false;
                }
            }

            return true;
        }
#endregion

#region Crafting 
        /// <summary>
        /// Needs a vendor that can craft the item and a vendor that holds enough ingredients; these
        /// may be different vendors.
        /// </summary>
        public bool CanBeCraftedNow(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem)
        {
            return CanBeCrafted(storeItem) && IsEnoughIngredients(storeItem.craftRecipe);
        }

        public bool IsEnoughIngredients(CraftRecipeRef recipe)
        {
            if (recipe == null)
                return false;

            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].IsEnoughIngredientsForRecipe(recipe))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// A store item without a craftRecipe is never craftable.
        /// </summary>
        public bool CanBeCrafted(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem)
        {
            if (storeItem.craftRecipe == null)
            {
                return false;
            }

            var itemRef = storeItem.item;

            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (_itemVendors[i].CanCraftItem(itemRef))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds up each vendor's count; for example, vendors reporting 2 and 3 give 5. A null
        /// recipe gives 0.
        /// </summary>
        public long GetAmountOfIngredients(CraftRecipeRef recipe)
        {
            long result = 0;

            if (recipe == null)
            {
                return result;
            }

            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                result += _itemVendors[i].GetCountOfIngredients(recipe);
            }

            return result;
        }

        /// <summary>
        /// Every vendor is asked to consume, not only the one holding enough ingredients; each
        /// vendor decides what it takes.
        /// </summary>
        public void ConsumeIngredients(CraftRecipeRef recipe)
        {
            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                _itemVendors[i].ConsumeIngredientByRecipe(recipe);
            }
        }

        /// <summary>
        /// Checks ingredients only, then consumes them and adds the item as a non-IAP purchase with
        /// analytics, tagged EventSource.Craft. Nothing happens when the ingredients are short.
        /// </summary>
        public void Craft(Zenmetor.ContractKiller3.Model.StoreItemRef storeItem)
        {
            var recipeRef = storeItem.craftRecipe;

            if (IsEnoughIngredients(recipeRef))
            {
                ConsumeIngredients(recipeRef);
                AddStoreItemGeneric(storeItem, false, true, EventSource.Craft);
            }
        }
#endregion

#region Equip
        public bool CanItemBeEquipped(string id, int inventoryIndex)
        {
            for (int i = 0; i < _itemVendors.Count; ++i)
            {
                if (!_itemVendors[i].CanItemBeEquipped(id, inventoryIndex))
                {
                    return false;
                }
            }

            return true;
        }
#endregion

        /// <summary>
        /// Sums the count across vendors, so a vendor that returns 0 leaves the total unchanged.
        /// </summary>
        public long GetCountableItemCount(string id)
        {
            long result = 0;
            for(int i = 0; i < _itemVendors.Count; ++i)
            {
				result += _itemVendors[i].GetCountableItemCount(id);
            }

            return result;
        }


        public void AddItemVendor(IItemVendor vendor)
        {
            _itemVendors.Add(vendor);
        }
    }
}
