/*
 * Decides what a player's clan may buy, craft, equip and hold, and writes clan purchases into the
 * clan inventory kept in the clan state. The constructor registers the instance with StoreRules as
 * an item vendor, so store operations reach it through IItemVendor. Checks combine clan membership
 * and level from ClanRules, with prices, player level and timed-item data from PlayRules and
 * reference entries found by id. Purchases reach the inventory through AddBoughtBaseMap or
 * AddBoughtCountable, which update it first and then notify the listener. Outside a clan the clan
 * state is null, so most members test IsInClan before reading the inventory.
 */
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClanInventoryRules : IItemVendor
    {
        protected readonly ClanRules _clanRules;
        protected readonly PlayRules _playRules;
        protected readonly StoreRules _storeRules;
        protected readonly ClanWarsDefenderRules _defenderRules;
        
        /// <summary>
        /// Receives OnClanItemAdded after each map or countable is put into the inventory.
        /// </summary>
        private IClanInventoryListener _clanInventoryListener;

        public ClanInventoryRules(PlayRules playRules, ClanRules clanRules, ClanWarsDefenderRules defenderRules, StoreRules storeRules, IClanInventoryListener clanInventoryListener)
        {
            _playRules = playRules;
            _clanRules = clanRules;
            _defenderRules = defenderRules;
            _storeRules = storeRules;
            _clanInventoryListener = clanInventoryListener;
            
            // Registration happens inside the constructor, so the store already knows this vendor
            // once construction finishes.
            storeRules.AddItemVendor(this);
        }

        public ClanInventoryData GetClanInventory()
        {
            // Reads through _clanState, so it only gives an inventory while the player is in a
            // clan, as CanEquipMapToBase checks first.
            return _clanState.clanInventory;
        }

        public bool IsItemLockedByClanLevel(string id, int inventoryIndex)
        {
            // An item is locked only when it needs a positive clan level, the player is in a clan
            // and that clan's level is lower. E.g. a requirement of 5 locks at clan level 3 but
            // not at 5. Outside a clan nothing is locked here.
            int clanLevel = GetClanLevelToUnlockItem(id);
            return clanLevel > 0 && (_clanRules.IsInClan() && clanLevel > _clanRules.GetClanLevel());
        }
        
        public bool CanItemBeEquipped(string id, int inventoryIndex)
        {
            return !IsItemLockedByClanLevel(id, inventoryIndex);
        }

        public bool CanEquipMapToBase(string mapId)
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            return GetClanInventory().CanEquipMapToBase(mapId);
        }

        public virtual void EquipMapToBase(string mapId)
        {
            if (!_storeRules.CanItemBeEquipped(mapId, -1)) return;

            GetClanInventory().EquipMapToBase(mapId);
        }
        
        public void BuyClanItem(StoreItemRef storeItem)
        {
            // Only war field maps and countables are stored, both tagged EventSource.ClanStore,
            // and any other item type is ignored.
            if (storeItem.item is ClanWarFieldRef)
            {
                AddBoughtBaseMap(storeItem.item.id, EventSource.ClanStore);
            }
            else if (storeItem.item is ICountableRef)
            {
                AddBoughtCountable(storeItem.item.id, storeItem.Get_amount(), EventSource.ClanStore);
            }
        }

        protected virtual void AddBoughtBaseMap(string mapId, EventSource eventSource)
        {
            GetClanInventory().AddBaseMap(mapId);
            // The listener is told that one map was added, after the inventory has changed.
            _clanInventoryListener.OnClanItemAdded(mapId, 1, eventSource);
        }

        public virtual void AddBoughtCountable(string countableId, long amount, EventSource eventSource)
        {                        
            GetClanInventory().AddCountableItem(countableId, amount);
            _clanInventoryListener.OnClanItemAdded(countableId, amount, eventSource);
        }

        public int GetClanLevelToUnlockItem(string id)
        {
            ClanLevelLockableRef clanContent = _playRules.reference.Find<ClanLevelLockableRef>(id);
            if (clanContent != null)
            {
                return clanContent.required_clan_level;
            }
            return 0;
        }

        public bool IsPurchaisingLocked(StoreItemRef item)
        {            
            // Outside a clan the level is 0, so any currency with a positive clan lock counts as
            // locked.
            int clanLevel = _clanRules.IsInClan() ? _clanRules.GetClanLevel() : 0;
            // The item is locked only if all four currencies are blocked by a zero price or a clan
            // lock. E.g. an HC price of 50 with HC lock 2 at clan level 3 keeps it buyable even
            // when the other three prices are zero.
            return IsPurchaisingClanLocked(item, CountableItemType.sc, clanLevel) &&
                   IsPurchaisingClanLocked(item, CountableItemType.hc, clanLevel) &&
                   IsPurchaisingClanLocked(item, CountableItemType.tc, clanLevel) &&
                   IsPurchaisingClanLocked(item, CountableItemType.fc, clanLevel);
        }

        /// <summary>
        /// Determines whether item is not purchasable by player or that it's clan locked
        /// </summary>
        /// <returns>
        /// true - if item is not affordable or clan locked
        /// false - otherwise, when it's purchasable by player's clan level
        /// </returns>
        /// <param name="item">Item.</param>
        /// <param name="currency">Currency.</param>
        public bool IsPurchaisingClanLocked(StoreItemRef item, CountableItemType currency, int clanLevel)
        {
            // A price of zero or less makes this currency count as locked, whatever the clan
            // level.
            bool isPriceZero = _playRules.GetPrice(item, currency) <= 0;
            bool isClanLocked = GetClanLock(item, currency) > clanLevel;
            return isPriceZero || isClanLocked;        
        }

        public int GetClanLock(StoreItemRef item, CountableItemType currency)
        {
            switch (currency)
            {
                case CountableItemType.sc:
                    return item.Get_clan_level_lock_SC();
                case CountableItemType.hc:
                    return item.Get_clan_level_lock_HC();
                case CountableItemType.tc:
                    return item.Get_clan_level_lock_TC();
                case CountableItemType.fc:
                    return item.Get_clan_level_lock_FC();
            }
            // Currency types outside these four carry no clan lock.
            return 0;
        }
        
        public virtual bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            EntityRef itemRef = storeItem.item;
            if (!(itemRef is IClanItem))
            {
                return false;
            }

            // The order of the type tests matters. Maps are added, traps return true without
            // touching the clan inventory, and countables are added with the store amount. Any
            // other clan item returns false.
            if (itemRef is ClanWarFieldRef)
            {
                AddBoughtBaseMap(itemRef.id, eventSource);
                return true;
            }

            if (itemRef is TrapRef)
            {
                return true;
            }

            if (itemRef is ICountableRef)
            {
                AddBoughtCountable(itemRef.id, storeItem.Get_amount(), eventSource);
                return true;
            }

            return false;
        }

        public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, bool allowConversion, System.DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            StoreItemRef storeItem = _playRules.reference.Get<StoreItemRef>(storeItemId);
            if (!(storeItem.item is IClanItem))
            {
                return false;
            }

            if (_playRules.IsStoreItemLockedByChapter(storeItem, currentTime))
            {
                return false;
            }

            // Calls the overload with shouldCheckLevel false, so only the clan-item test is
            // repeated there.
            if (!CanBuyItem(storeItem.item, null, storeItem, false))
            {
                return false;
            }

            long convertedTimePrice = 0;
            WatchdogItem item = _playRules.GetWatchdogItem(storeItemId);
            // A timed HC purchase of an item already in the watchdog is priced by converting its
            // remaining seconds to HC rather than by the store price.
            bool shouldBeProcessedByConversion = currency == CountableItemType.hc && storeItem.Get_timer() > 0;
            bool isEndlessUpgradableAndInWatchdog = shouldBeProcessedByConversion && item != null;
            if(isEndlessUpgradableAndInWatchdog)
                convertedTimePrice = _playRules.GetConvertedTimeToHCPrice((int)(item.ExpirationTime - currentTime).TotalSeconds);
            int playerLevelToCheck = _playRules.GetPlayerLevel();            
            if (isEndlessUpgradableAndInWatchdog)
            {
                // Such items check only the player-level lock, and a converted price of zero or
                // less rejects the purchase.
                if (convertedTimePrice <= 0 || _playRules.GetLock(storeItem, currency) > playerLevelToCheck)
                {
                    return false;
                }
            }
            else if (_playRules.IsPurchaisingLocked(storeItem, currency, playerLevelToCheck))
            {
                return false;
            }

            if (isEndlessUpgradableAndInWatchdog)
            {
                // The converted price acts as a floor: with a converted price of 10, an offer of
                // 12 passes and 8 fails. Other items must offer exactly the reference price.
                if (convertedTimePrice > price || price <= 0)
                {
                    return false;
                }
            }
            else if (_playRules.GetPrice(storeItem, currency) != price)
            {
                return false;
            }                  
            // && binds tighter than ||, so each affordability check applies only in its own
            // conversion mode.
            if (allowConversion && !_playRules.HasEnoughCurrencyWithConversion(currency, price, coeffsRef) ||
                !allowConversion && !_playRules.HasEnoughCurrency(currency, price))
            {
                return false;
            }

            return true;
        }

        public bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel)
        {
            if (!(buyingItem is IClanItem))
            {
                return false;
            }

            // Beyond the clan-item test, only the store's purchase lock is checked, and only when
            // shouldCheckLevel is set.
            if (shouldCheckLevel && _storeRules.IsPurchaisingLocked(sItem))
            {
                return false;
            }

            return true;
        }

        public bool CanAddItem(string id, string mainItemId = "")
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            EntityRef itemRef = _playRules.reference.Find<EntityRef>(id);
            if (!(itemRef is IClanItem))
            {
                return false;
            }

            // Tested in order: craft parts follow their own rule, always-addable items pass, and a
            // war field map passes only while the clan inventory can take it. Anything else is
            // refused.
            if (itemRef is CraftPartRef)
            {
                return CanBeAddedCraftingPart(itemRef as CraftPartRef);
            }

            if (itemRef is IAlwaysAddableRef)
            {
                return true;
            }

            if (itemRef is ClanWarFieldRef && _clanState.clanInventory.CanBaseMapBeAdded(itemRef.id))
            {
                return true;
            }
            
            return false;
        }
        
        public bool CanCraftItem(EntityRef itemRef)
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            if (!(itemRef is IClanItem))
            {
                return false;
            }

            // Unlike CanAddItem, craft parts get no special rule here and are refused unless they
            // are always addable.
            if (itemRef is IAlwaysAddableRef)
            {
                return true;
            }

            if (itemRef is ClanWarFieldRef && _clanState.clanInventory.CanBaseMapBeAdded(itemRef.id))
            {
                return true;
            }

            return false;
        }

        private bool CanBeAddedCraftingPart(CraftPartRef partRef)
        {
            if (partRef == null)
                return false;

            if (!_clanRules.IsInClan())
            {
                return false;
            }

            // Starts out addable, so a part with no linked store items can be added.
            bool possibleToAdd = true;

            foreach (StoreItemRef storeItemRef in partRef.linkedStoreItems)
            {
                EntityRef entity = storeItemRef.item;

                // One always-addable linked item makes the part addable at once, even if an
                // earlier item cleared possibleToAdd.
                if (entity is IAlwaysAddableRef)
                {
                    return true;
                }
                
                // The part becomes non-addable when stock already covers a linked recipe or the
                // linked item cannot be added. That check calls CanAddItem on the linked item.
                if (IsEnoughIngredientsForRecipe(storeItemRef.craftRecipe) || !CanAddItem(entity.id))
                {
                    possibleToAdd = false;
                }
            }
            return possibleToAdd;
        }

        public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
        {
            if (!_clanRules.IsInClan())
            {
                return false;
            }

            // Every ingredient needs at least its amount in stock, so needing 3 while holding 2
            // fails. A recipe with no ingredients passes inside a clan.
            return recipe.ingredients.All(i => _clanState.clanInventory.GetCountableItemsCount(i.craftPartId) >= i.amount);
        }

        public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
        {
            if (!_clanRules.IsInClan())
            {
                return;
            }

            recipe.ingredients.ForEach(i =>
            {
                // Ingredients with no stock are skipped, and stock is not compared with i.amount
                // before consuming.
                if (_clanState.clanInventory.GetCountableItemsCount(i.craftPartId) > 0)
                {
                    _clanState.clanInventory.ConsumeCountableItem(i.craftPartId, i.amount);
                }
            });
        }

        public long GetCountOfIngredients(CraftRecipeRef recipe)
        {
            long ingrCount = 0;
            if (_clanRules.IsInClan())
            {
                // Sums the stock of every ingredient id and ignores the required amounts; e.g.
                // stocks of 3 and 0 give 3.
                recipe.ingredients.ForEach(i => { ingrCount += _clanState.clanInventory.GetCountableItemsCount(i.craftPartId); });
            }
            return ingrCount;
        }

        public long GetCountableItemCount(string id)
        {
            return _clanRules.IsInClan() ? _clanState.clanInventory.GetCountableItemsCount(id) : 0;
        }

        public bool IsItemAvailable(EntityRef item)
        {
            SegmentatedEntityRef segmentatedItem = (item as SegmentatedEntityRef);
            if (segmentatedItem == null)
            {
                return true;
            }

            StoreItemRef storeItem = (item as StoreItemRef);
            // A store item whose recipe ingredients are held, as counted by the store, is shown
            // without the level window below.
            if (storeItem != null && storeItem.craftRecipe != null && _storeRules.GetAmountOfIngredients(storeItem.craftRecipe) > 0)
                return true;

            int after = segmentatedItem.Get_hidden_after_clan_level();
            int before = segmentatedItem.Get_hidden_before_clan_level();
            int clanLevel = !_clanRules.IsInClan() ? 0 : _clanRules.GetClanLevel();
            // A zero bound is off; otherwise the item shows while before <= clanLevel <= after.
            // E.g. with before 3 and after 7, levels 3 to 7 show while 2 and 8 hide. Outside a
            // clan the level is 0, so any positive before hides it.
            bool shouldShowBecauseBefore = (before == 0) || !(clanLevel < before);
            bool shouldShowBecauseAfter = (after == 0) || !(clanLevel > after);

            return shouldShowBecauseAfter && shouldShowBecauseBefore;
        }
        
        /// <summary>
        /// Calls GetClanState on every access instead of caching, so it follows joining and leaving
        /// a clan.
        /// </summary>
        protected ClanState _clanState { get { return _clanRules.IsInClan() ? _clanRules.GetClanState() : null; } }
        
        /// <summary>
        /// Gives this class its own named logger through LoggerSingleton.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("Clan.ClanInventoryRules");
            }
        }
    }
}
