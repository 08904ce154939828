/*
 * Runs the client side of store purchases, fusing, crafting, drop previews, item lookups and
 * equipping on the Play service. Most buy methods charge currency through rules.ConsumeCurrency
 * with a tier coefficient, grant the item with the matching rules call, then send a server command
 * whose reply callback does nothing. Weapon upgrades differ: they block the UI with a modal, flush
 * the network operation queue and apply the upgrade to rules only once the server replies. The
 * remaining methods read reference data and the inventory in rules.gameState to find drops, linked
 * items, missing craft parts and PvP difficulty. Watchdog completion reads an item id in one of
 * two formats before handing it to rules.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3;
using Services;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

namespace Services
{
    public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver
    {
        public bool collectingSupplyInProcess { get; private set; }

        #region Store
        /// <summary>
        /// Local state changes before the server is told: currency is taken and the skin is granted
        /// first. The command is then sent with an empty callback, so nothing here waits for or
        /// reacts to the reply. The other simple buy methods below follow the same order.
        /// </summary>
        public void BuyBodySkin(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion, GetTierCoeffForItem(store));
            rules.AddBoughtBodySkin(store, true, EventSource.Store);

            Env.cgs.SendCmd_buyBodySkin(new Cmd_buyBodySkin.Request.Parameters
            {
                itemId = store.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        public void BuyWeapon(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
        {
            // Any store item whose item is not a PlayerWeaponRef, including a null item, takes the
            // support drone path.
            if (store.item is PlayerWeaponRef)
                BuyPlayerWeapon(store, currency, price, withConversion);
            else
                BuySupportDroneWeapon(store, currency, price, withConversion);
        }

        /// <summary>
        /// Same local-first order as BuyBodySkin, granting a player weapon instead of a skin.
        /// </summary>
        public void BuyPlayerWeapon(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion, GetTierCoeffForItem(store));
            rules.AddBoughtWeapon(store, true, EventSource.Store);

            Env.cgs.SendCmd_buyWeapon(new Cmd_buyWeapon.Request.Parameters
            {
                itemId = store.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        /// <summary>
        /// Same as BuyPlayerWeapon, but the item goes to the support drone weapon list.
        /// </summary>
        public void BuySupportDroneWeapon(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion, GetTierCoeffForItem(store));
            rules.AddBoughtSupportDroneWeapon(store, true, EventSource.Store);

            Env.cgs.SendCmd_buySupportDroneWeapon(new Cmd_buySupportDroneWeapon.Request.Parameters
            {
                itemId = store.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        public int FuseToItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, bool forHc, bool conversion)
        {
            // The price is computed before anything is charged, from the target item, its
            // inventory slot, the items to fuse in and the currency choice.
            long fuseCost = rules.GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, forHc);
            // The tier coefficient comes from the fuse-specific lookup, not from
            // GetTierCoeffForItem as in the buy methods.
            TierCoefficientsRef tierRef = Env.play.GetTierCoeffForItemFuse(item);
            // The item is cast to a store item for the currency charge, which yields null when it
            // is not one. Without hc the fuse costs tc, the currency the rules price and check.
            rules.ConsumeCurrency(item as StoreItemRef, forHc ? CountableItemType.hc : CountableItemType.tc, fuseCost, conversion, tierRef);

            // The fuse is applied locally after payment, and the level it returns is this method's
            // result, so the caller gets the new level without waiting for the server.
            int levelAfterFuse = rules.FuseToItem(item.id, inventoryIndex, fuseItems);

            Env.cgs.SendCmd_fuseItem(new Cmd_fuseItem.Request.Parameters
            {
                itemId = item.id,
                itemInventoryIndex = inventoryIndex,
                items = fuseItems,
                hc = forHc,
                withConversion = conversion,
            }, s => { });

            Env.gameAnalytics.ECO__FuseItem(item, inventoryIndex, fuseItems, forHc);

            return levelAfterFuse;
        }

        /// <summary>
        /// Assembles the descriptor from the inventory's room set and the equipped unit set, with
        /// upgrades resolved only for that unit set.
        /// </summary>
        public BaseDescriptor GetEquippedBaseDescriptor()
        {
            string baseRoomSet = rules.gameState.Inventory.GetBaseRoomSet();
            string baseUnitSet = rules.gameState.Inventory.GetEquippedBaseUnitSet();
            UpgradesData upgradesData = rules.gameState.Inventory.GetUpgrades(baseUnitSet);
            List<BaseUpgradeRef> upgrades = InventoryUtils.GetUpgradesRef<BaseUpgradeRef>(reference, upgradesData);

            return new BaseDescriptor(baseRoomSet, baseUnitSet, upgrades);
        }

        public double GetMaxBaseTier()
        {
            // Starts at 1, so with no tier upgrades the result is 1; each base_parameter_tier
            // upgrade adds its value, e.g. upgrades worth 1 and 0.5 give 2.5.
            double max = 1;
            foreach (var upgrade in reference.GetAll<BaseUpgradeRef>())
            {
                if (upgrade.parameter_id != UpgradeType.base_parameter_tier) continue;

                max += upgrade.parameter_value;
            }

            return max;
        }

        /// <summary>
        /// Weighs assault weapons against heavy ones scaled by heavyMMMultiplayer, e.g. assault at
        /// 3 stars and heavy at 4 with a multiplier of 0.5 gives max(3, 2) = 3.
        /// </summary>
        public bool IsShortRangePVPHardForYou()
        {
            float wpnTier = GetMaxTierFromWeapons(WeaponType.Assault);
            float wpnTierHeavy = GetMaxTierFromWeapons(WeaponType.Heavy) * rules.consts.heavyMMMultiplayer;

            return IsPVPTierHardForYou(Mathf.Max(wpnTier, wpnTierHeavy));
        }

        /// <summary>
        /// Same as the short-range check, with sniper weapons and energy weapons scaled by
        /// energyMMMultiplayer.
        /// </summary>
        public bool IsLongRangePVPHardForYou()
        {
            float wpnTier = GetMaxTierFromWeapons(WeaponType.Sniper);
            float wpnTierEnergy = GetMaxTierFromWeapons(WeaponType.Energy) * rules.consts.energyMMMultiplayer;

            return IsPVPTierHardForYou(Mathf.Max(wpnTier, wpnTierEnergy));
        }

        /// <summary>
        /// Highest star count among owned weapons of the type; with none owned it returns 0.
        /// </summary>
        private float GetMaxTierFromWeapons(WeaponType wType)
        {
            float max = 0;
            List<PlayerWeaponRef> weapons = InventoryUtils.GetListWeaponsOfType(reference, rules.gameState.Inventory, wType);
            foreach (var weap in weapons)
            {
                if (weap.stars > max)
                {
                    max = weap.stars;
                }
            }

            return max;
        }

        /// <summary>
        /// Returns false whenever a walled garden bot is current. Otherwise it picks the
        /// requirement with the highest tier not above the given tier; with tiers 1, 2 and 3 and
        /// tier 2.5, tier 2 is chosen. The result is true when that requirement's HP exceeds the
        /// equipped base's player_health, and false when no requirement qualifies.
        /// </summary>
        public bool IsPVPTierHardForYou(float tier)
        {
            PVPWalledGardenBotRef bot = Env.play.rules.GetCurrentWalledGardenBot();
            if ( bot != null )
            {
                return false;
            }
            List<BaseRequirementRef> listRequirements = reference.GetAll<BaseRequirementRef>().FindAll(l => l.tier <= tier);
            if (listRequirements.Count > 0)
            {
                BaseRequirementRef baseReq = null;
                foreach (var req in listRequirements)
                {
                    // On equal tiers the strict comparison keeps the first requirement found.
                    if (baseReq == null || req.tier > baseReq.tier)
                    {
                        baseReq = req;
                    }
                }

                return baseReq.requirementHP > GetEquippedBaseDescriptor().player_health;
            }

            return false;
        }

        public void BuyBaseUnitSet(StoreItemRef store, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(store, currency, price, withConversion, GetTierCoeffForItem(store));
            rules.AddBoughtBaseUnitSet(store);

            Env.cgs.SendCmd_buyBaseUnitSet(new Cmd_buyBaseUnitSet.Request.Parameters
            {
                itemId = store.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        public void BuyCountable(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(item, currency, price, withConversion, GetTierCoeffForItem(item));
            rules.AddBoughtCountable(item, true, EventSource.Store);

            Env.cgs.SendCmd_buyCountable(new Cmd_buyCountable.Request.Parameters
            {
                itemId = item.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        /// <summary>
        /// A region purchase goes through BuyEarlyUnlock rather than an add-bought call.
        /// </summary>
        public void BuyRegionUnlock(StoreItemRef item, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(item, currency, price, withConversion, GetTierCoeffForItem(item));
            rules.BuyEarlyUnlock(item);

            Env.cgs.SendCmd_buyRegionUnlock(new Cmd_buyRegionUnlock.Request.Parameters
            {
                itemId = item.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        public void BuyWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade, StoreItemRef sItem, CountableItemType currency, long price, bool withConversion, Action finishBuyProcedure)
        {
            // The modal stays up until the server reply arrives; it is hidden only inside the
            // response callback.
            DialogWait.ShowModal();

            // An existing watchdog item for this weapon and upgrade pair means the upgrade is
            // already running. Analytics then records a speed-up; otherwise it starts a timed
            // upgrade if rules allow adding one.
            WatchdogItem wdItem = Env.watchdog.GetItem(rules.GetWatchdogItemIdForWeaponUpgrade(weapon, upgrade));
            if (wdItem == null && rules.CanAddUpgradeItem(weapon, upgrade))
            {
                Analytics.Calculator.BeginUpgradeWithTimer(true);
            }

            if (wdItem != null)
            {
                Analytics.Calculator.SetSpeedUpgrade(upgrade);
            }

            // Currency is charged before sending. The coefficient comes from the weapon, not the
            // store item, and both the upgrade and the weapon are passed along.
            rules.ConsumeCurrency(sItem, currency, price, withConversion, GetTierCoeffForItem(weapon), upgrade, weapon);

            // The command is sent only after queued operations are flushed, so the server receives
            // earlier operations before this purchase.
            Env.netflow.FlushOperationsQueue(() =>
            {
                Env.cgs.SendCmd_buyWeaponUpgrade(new Cmd_buyWeaponUpgrade.Request.Parameters
                {
                    upgradableItemId = weapon.id,
                    upgradeId = upgrade.id,
                    itemId = sItem.id,
                    currencyType = currency,
                    currencyAmount = price,
                    withConversion = withConversion
                }, (response) =>
                {
                    // Server time is refreshed before UtcNow is read for the upgrade's start time
                    // below.
                    Env.serverTime.UpdateServerTime(response.serverTime);

                    DialogWait.HideModal();

                    // Rules decide from the store item and currency whether the upgrade completes
                    // at once or runs on a timer.
                    bool instant = rules.CanUpgradeInstantAdded(sItem, currency);

                    if (instant)
                    {
                        Analytics.Calculator.EndUpgradeWithTimer(true, true);
                    }

                    rules.BuyWeaponUpgrade(weapon, upgrade, sItem, Env.serverTime.UtcNow, instant);

                    // Timed upgrades are registered for tracking; instant ones only refresh the
                    // list of timed upgrades.
                    if (!instant)
                    {
                        AddUpgradeWithTimer(upgrade.id, weapon.id);
                    }
                    else
                    {
                        UpdateUpgradesStartedWithTimer();
                    }

                    Env.gameAnalytics.ECO__ITEM_SOURCE(Env.gameAnalytics.CreateContextFrom(sItem, upgrade, weapon), EventSource.Store);

                    if (finishBuyProcedure != null)
                        finishBuyProcedure();

                    // Re-enabling the auto resolver is the last step of the reply handling.
                    Env.netflow.EnableAutoResolver();
                });
            });
        }

        public void BuyItemPack(ItemPackRef itemPack, CountableItemType currency, long price, bool withConversion)
        {
            rules.ConsumeCurrency(itemPack, currency, price, withConversion, GetTierCoeffForItem(itemPack));
            rules.AddBoughtItemPack(itemPack);

            Env.cgs.SendCmd_buyItemPack(new Cmd_buyItemPack.Request.Parameters
            {
                itemId = itemPack.id,
                currencyType = currency,
                currencyAmount = price,
                withConversion = withConversion
            }, s => { });
        }

        /// <summary>
        /// The store performs the craft locally before the server command is sent.
        /// </summary>
        public void CraftItem(StoreItemRef item)
        {
            Env.store.Craft(item);

            Env.cgs.SendCmd_craftItem(new Cmd_craftItem.Request.Parameters() { itemId = item.id }, s => { });
        }

        // Sum of ingredients count
        public int GetSumIngedientsCount(CraftRecipeRef recipe)
        {
            // Totals the amounts rather than counting distinct ingredients, e.g. 3 of one part
            // plus 2 of another gives 5; an empty recipe gives 0.
            return recipe.ingredients.Select(i => i.amount).Sum();
        }

        public long GetAvailableIngredientsCount(CraftRecipeRef recipe)
        {
            return Env.store.GetAmountOfIngredients(recipe);
        }
        #endregion

        #region Drops
        /// <summary>
        /// Returns an empty list when drops are unavailable.
        /// </summary>
        public IEnumerable<DropRef> GetPossibleDropForMission(MissionRef mission)
        {
            if (!rules.IsDropAvailable())
            {
                return new List<DropRef>();
            }
            return GetPossibleDrop(mission.Get_dropGroup_id());
        }

        public IEnumerable<DropRef> GetPossibleDropForDuel()
        {
            if (!rules.IsDropAvailable())
            {
                return new List<DropRef>();
            }
            // The PvP drop group is chosen by the tier of the equipped base.
            return GetPossibleDrop(rules.GetPVPDropGroup(GetEquippedBaseDescriptor().Tier));
        }

        public IEnumerable<DropRef> GetPossibleDrop(string dropGroup)
        {
            // The query is lazy: it is evaluated when the caller enumerates it, so CanBeAdded
            // reflects store state at that moment.
            IEnumerable<DropRef> drops = reference.GetAll<DropRef>().Where(d => d.Get_enabled() && d.Get_dropGroup() == dropGroup &&
                                                                           d.storeItem != null && Env.store.CanBeAdded(d.storeItem.item.id, string.Empty));
            return drops;
        }
        #endregion

        #region FindItems
        public PlayerWeaponRef GetRelatedWeapon(StoreItemRef storeItem)
        {
            return GetRelatedWeapon(storeItem.item);
        }

        /// <summary>
        /// Returns the item itself when it is a weapon. For a craft part it returns the first
        /// weapon among the part's linked store items, and null otherwise.
        /// </summary>
        public PlayerWeaponRef GetRelatedWeapon(EntityRef item)
        {
            if (item is PlayerWeaponRef)
                return item as PlayerWeaponRef;
            else if (item is CraftPartRef)
                return ((item as CraftPartRef).linkedStoreItems.Select(s => s.item).FirstOrDefault(i => i is PlayerWeaponRef)) as PlayerWeaponRef;

            return null;
        }

        public PlayerBodySkinRef GetRelatedBodySkin(StoreItemRef storeItem)
        {
            return GetRelatedBodySkin(storeItem.item);
        }

        /// <summary>
        /// Same lookup as GetRelatedWeapon, for body skins.
        /// </summary>
        public PlayerBodySkinRef GetRelatedBodySkin(EntityRef item)
        {
            if (item is PlayerBodySkinRef)
                return item as PlayerBodySkinRef;
            else if (item is CraftPartRef)
                return ((item as CraftPartRef).linkedStoreItems.Select(s => s.item).FirstOrDefault(i => i is PlayerBodySkinRef)) as PlayerBodySkinRef;

            return null;
        }
        
        public ClanWarFieldRef GetRelatedClanWarField(StoreItemRef storeItem)
        {
            return GetRelatedClanWarField(storeItem.item);
        }
        /// <summary>
        /// Same lookup as GetRelatedWeapon, for clan war fields.
        /// </summary>
        public ClanWarFieldRef GetRelatedClanWarField(EntityRef item)
        {
            if( item is ClanWarFieldRef )
            {
                return item as ClanWarFieldRef;
            }
            else if( item is CraftPartRef )
            {
                return ((item as CraftPartRef).linkedStoreItems.Select(s => s.item).FirstOrDefault(i => i is ClanWarFieldRef)) as ClanWarFieldRef;
            }
            return null;
        }
        #endregion

        #region craft
        public StoreItemRef GetStoreItemWithNeededPart(CraftRecipeRef recipe)
        {
            InventoryData inv = rules.gameState.Inventory;
            // Finds the first ingredient the inventory lacks, e.g. needing 2 of A with 2 owned and
            // 3 of B with 1 owned selects B.
            CraftRecipeRef.Ingredient ingr = recipe.ingredients.FirstOrDefault(i => inv.GetCountableItemCount(i.craftPartId) < i.amount);
            if (ingr != null)
            {
                // Null when every ingredient is covered or no store item sells the missing part.
                return reference.GetAll<StoreItemRef>().FirstOrDefault(s => s.item.id == ingr.craftPartId);
            }

            return null;
        }
        #endregion

        #region Upgrades

        public void FinishWatchdogForItem(WatchdogItem item)
        {
            UpgradeRef upgrade = null;
            EntityRef upgradableItem = null;
            StoreItemRef sItem = null;
            // The id is first tried in the weapon-upgrade format. If that fails, it is looked up
            // as a store item id whose item may be an upgrade.
            if (!TryReadWatchdogItemAsWeaponUpgrade(item.Id, out upgradableItem, out upgrade))
            {
                sItem = reference.Find<StoreItemRef>(item.Id); // new style
                if (sItem != null)
                    upgrade = sItem.item as UpgradeRef;
            }

            // sItem is set only by the store-item lookup, so the timer analytics run only for ids
            // read that way.
            if (sItem != null && upgrade != null)
            {
                // Counts as finished by timer when real time since startup exceeds the store
                // item's timer value.
                bool byTimer = Env.realTime.SinceStartup > sItem.Get_timer();
                
                Analytics.Calculator.EndUpgradeWithTimer(upgrade is WeaponUpgradeRef, byTimer);
            }
            
            // Rules finish the watchdog item before the notifications below are sent.
            rules.FinishWatchdogForItem(item);

            if (upgrade != null)
            {
                if (upgrade is WeaponUpgradeRef)
                {
                    GameMessenger.Get<MessageWeaponUpgradeBought>().Send(upgradableItem as PlayerWeaponRef, upgrade as WeaponUpgradeRef);
                }
                else if (upgrade is BaseUpgradeRef)
                {
                    // A finished base upgrade refreshes the supply collector's base descriptor.
                    Env.supplyCollector.UpdateBaseDescriptor();
                }
            }
        }

        public bool TryReadWatchdogItemAsWeaponUpgrade(string wdItemId, out EntityRef upgradableItem, out UpgradeRef upgrade)
        {
            // The outputs are reset first, so they are null unless found below.
            upgradableItem = null;
            upgrade = null;

            string[] dataForOldStyle = rules.TryGetWatchdogItemAsWeaponUpgradeData(wdItemId);
            // The data must hold at least two parts: a weapon id, then an upgrade id.
            if (dataForOldStyle.Length > 1)
            {
                upgradableItem = reference.Find<PlayerWeaponRef>(dataForOldStyle[0]);
                upgrade = reference.Find<WeaponUpgradeRef>(dataForOldStyle[1]);
                // True only when both lookups succeed; one output may still be set when false is
                // returned.
                return (upgradableItem != null && upgrade != null);
            }

            return false;
        }
        #endregion //Upgrade

        #region Inventory

        public void EquipItem(string item_id)
        {
            // Equips into inventory slot 0.
            EquipItem(item_id, 0);
        }

        public void EquipItem(string item_id, int inventoryIndex)
        {
            // Equips locally first, then sends the command with an empty callback.
            rules.EquipItem(item_id, inventoryIndex);

            Env.cgs.SendCmd_equipItem(new Cmd_equipItem.Request.Parameters() { itemId = item_id, itemInventoryIndex = inventoryIndex }, s => { });
        }

        #endregion
    }
}
