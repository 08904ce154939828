/*
 * Server-side game rules over one GameState. The class reads static data through IReference,
 * changes inventory, currencies, missions, events, energy and timers in the state, and reports
 * changes to the IPlayRulesCallbackReceiver. Purchases, drops and rewards converge on
 * StoreRules.AddStoreItemGeneric, which can call back into AddStoreItem because the constructor
 * registers this class as an item vendor. Rewards from missions, duels, events and ad offers go
 * through GiveReward and AddCurrency. Timed state (upgrades being built, shields, limited offers,
 * ad cooldowns) lives in gameState.WatchdogItems as id plus UTC expiry. The constructor must run
 * first, since every method reads gameState.
 */
#region
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
using Zenmetor.ContractKiller3.Model;

#endregion

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class PlayRules : IItemVendor
    {
        /// <summary>
        /// Values read from the reference by GetClanPushNotificationSettings, with fallbacks there.
        /// Timeout is in minutes (it goes through TimeSpan.FromMinutes) and HCCost is the hard
        /// currency charged per message.
        /// </summary>
        public struct ClanPushNotificationSettings
        {
            public int MessageLength;
            public int Timeout;
            public int HCCost;
        }

        /// <summary>
        /// Per-class logger singleton that registers itself under a fixed logger name.
        /// </summary>
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger() { SetLoggerName("GlobalLogger.PlayRules"); }
        }

        /// <summary>
        /// Fixed-point scale for PlayerData.LevelPercent, the fraction of the way from the current
        /// level to the next. A LevelPercent of 500,000,000 means halfway; GetPlayerExpNew divides
        /// by this constant.
        /// </summary>
        public const long ExpPercentPrecisionCoeff = 1000000000L;
        /// <summary>
        /// GenerateDrop turns a non-negative endlessModeCurrentRewardIndex into the fraction index
        /// / 1000 of a subgroup's total weight. For example, index 250 with total weight 8 picks
        /// the point 2.
        /// </summary>
        public const int EndlessModeRewardIndexDivider = 1000;

        /// <summary>
        /// Receives every client-facing notification: currency, experience, equipment, watchdog
        /// items, drone and trap changes.
        /// </summary>
        IPlayRulesCallbackReceiver _callbackReceiver;
        StoreRules _storeRules;
        EndlessModeRules _endlessModeRules;
        /// <summary>
        /// Built through the virtual CreatePersonalRules, so a subclass can supply its own variant;
        /// it is created last in the constructor, after gameState is set.
        /// </summary>
        protected PersonalRules _personalRules;

        public GameState gameState { get; private set; }

        public IReference reference { get; private set; }

        public PlayRulesConsts consts { get; private set; }

        #region Constructor
        /// <summary>
        /// Order matters. This instance is registered with StoreRules first, then the state is
        /// assigned. TrapEvolveRules gets the state passed in and is registered as a second vendor.
        /// EndlessModeRules and PersonalRules receive `this` only after gameState exists.
        /// </summary>
        public PlayRules(IReference iReference, StoreRules storeRules, GameState gameState, IPlayRulesCallbackReceiver callbackReceiver)
        {
            _storeRules = storeRules;
            _storeRules.AddItemVendor(this);

            reference = iReference;
            consts = new PlayRulesConsts(iReference);

            _callbackReceiver = callbackReceiver;

            AssignGameState(gameState);
            TrapEvolveRules evolveRules = new TrapEvolveRules(iReference, this);
            evolveRules.SetGameState(gameState);
            storeRules.AddItemVendor(evolveRules);

            _endlessModeRules = new EndlessModeRules(this);
            _personalRules = CreatePersonalRules();
        }
        #endregion

        /// <summary>
        /// The currency getters read the live inventory, so after AssignGameState they reflect the
        /// newly assigned state.
        /// </summary>
        public long SoftCurrency {
            get { return gameState.Inventory.SoftCurrency; }
        }

        public long HardCurrency {
            get { return gameState.Inventory.HardCurrency; }
        }

        public long ThirdCurrency {
            get { return gameState.Inventory.ThirdCurrency; }
        }

        public long FourthCurrency {
            get { return gameState.Inventory.FourthCurrency; }
        }

        public EndlessModeRules GetEndlessModeRules() { return _endlessModeRules; }

        protected virtual PersonalRules CreatePersonalRules() { return new PersonalRules(this); }

        public PersonalRules GetPersonalRules() { return _personalRules; }

        #region GameData methods

        /// <summary>
        /// Swaps the state but carries the nickname and the nicknameChanged flag from the old state
        /// to the new one. That happens only when both states are non-null and the old nickname is
        /// non-null; otherwise the new state keeps its own values. The first call, with gameState
        /// still null, just assigns. Passing null clears gameState without any carry-over.
        /// </summary>
        public void AssignGameState(GameState state)
        {
            string saveNickname = null;
            bool saveNicknameChanged = false;
            if (state != null && gameState != null)
            {
                saveNickname = gameState.nickname;
                saveNicknameChanged = gameState.nicknameChanged;
            }
            gameState = state;
            if (saveNickname != null)
            {
                state.nickname = saveNickname;
                state.nicknameChanged = saveNicknameChanged;
            }
        }

        #endregion

        #region Money related

        /// <summary>
        /// Records the purchase (count and real-money total), then grants the IAP's store item. The
        /// bonus reward is resolved before any grant and handed out last.
        /// </summary>
        public void PurchaseIAP(IAPRef iap)
        {
            var price = iap.Get_default_price();
            // Null when the IAP has no reward id or the reward's grant limit is already reached.
            var iapReward = GetIAPRewardRef(iap);

            gameState.PlayerData.IAPsPurchased++;
            gameState.PlayerData.RealMoneySpent += price;

            var sItem = reference.Get<StoreItemRef>(iap.Get_store_item_id());
            // A pack is never added as itself: each contained store item is granted separately,
            // with the pack id as the analytics source override.
            if (sItem is ItemPackRef)
            {
                foreach (var bonusItem in (sItem as ItemPackRef).storeItems)
                    _storeRules.AddStoreItemGeneric(bonusItem, true, true, EventSource.IAP, sItem.id);
            }
            else
            {
                _storeRules.AddStoreItemGeneric(sItem, true, true, EventSource.IAP, sItem.id);
            }

            if (iapReward != null)
            {
                GiveIAPPurphaseReward(iapReward);
            }
        }

        /// <summary>
        /// Grants every store item in the reward's pack and bumps the reward's given-count, which
        /// RewardCountAcceptable compares against the limit on the next purchase.
        /// </summary>
        void GiveIAPPurphaseReward(IAPRewardRef reward)
        {
            var pack = reference.Get<ItemPackRef>(reward.pack_id);
            foreach (var bonusItem in pack.storeItems)
            {
                _storeRules.AddStoreItemGeneric(bonusItem, true, true, EventSource.IAP, pack.id);
            }
            gameState.IAPRewards.RewardWasGiven(reward.id);
        }

        /// <summary>
        /// Looks up the reward named by the IAP and returns it only when CanGiveReward accepts it;
        /// otherwise returns null.
        /// </summary>
        public IAPRewardRef GetIAPRewardRef(IAPRef iap)
        {
            if (iap.Get_reward_id() != null)
            {
                var rewardRef = reference.Get<IAPRewardRef>(iap.Get_reward_id());
                if (CanGiveReward(rewardRef))
                {
                    return rewardRef;
                }
            }
            return null;
        }

        /// <summary>
        /// Eligibility currently depends only on the grant-count limit.
        /// </summary>
        bool CanGiveReward(IAPRewardRef rewardRef) { return RewardCountAcceptable(rewardRef); }

        /// <summary>
        /// True when the reward's pack exists in the reference and StoreRules reports it as
        /// available.
        /// </summary>
        bool RewardPackAvailable(IAPRewardRef rewardRef)
        {
            var pack = reference.Get<ItemPackRef>(rewardRef.pack_id);
            return pack != null && _storeRules.IsItemAvailable(pack);
        }

        /// <summary>
        /// A count of 0 means unlimited. Otherwise the reward is allowed while the given-count is
        /// below the limit; for example, limit 2 with 2 already given returns false.
        /// </summary>
        bool RewardCountAcceptable(IAPRewardRef rewardRef)
        {
            if (rewardRef.count == 0)
                return true;
            return gameState.IAPRewards.GetRewardGivenCount(rewardRef.id) < rewardRef.count;
        }

        #endregion

        #region Level and experience

        public int GetPlayerLevel() { return gameState.PlayerData.Level; }

        public int GetPlayerLevelPercent() { return gameState.PlayerData.LevelPercent; }

        /// <summary>
        /// Looks up the reference entry for the player's current level.
        /// </summary>
        public PlayerLevelRef GetPlayerLevelRef() { return GetPlayerLevelRef(reference, gameState.PlayerData.Level); }

        public RewardRef GetLevelUpReward(int level) { return GetLevelUpReward(reference, level); }

        static RewardRef GetLevelUpReward(IReference reference, int level) { return GetPlayerLevelRef(reference, level).level_reward; }

        /// <summary>
        /// Linear search for the first PlayerLevelRef whose level_index equals the level; null when
        /// no entry matches.
        /// </summary>
        public static PlayerLevelRef GetPlayerLevelRef(IReference reference, int level) {
            return reference.GetAll<PlayerLevelRef>().Find(lev => lev.level_index == level);
        }

        /// <summary>
        /// Picks the entry with the largest level_experience rather than the largest index. On a
        /// tie the earlier entry stays, and the result is null when the reference has no levels.
        /// </summary>
        public PlayerLevelRef GetMaxlevel() {
            PlayerLevelRef ret = null;
            foreach (var lvl in reference.GetAll<PlayerLevelRef>()) {
                if (ret == null || lvl.level_experience > ret.level_experience) {
                    ret = lvl;
                }
            }
            return ret;
        }

        public LevelData SetLevelByExp(int experience)
        {
            return InventoryUtils.SetLevelByExp(experience, reference);
        }

        /// <summary>
        /// Turns the stored level and percent into absolute experience, adds the gain and
        /// recomputes level and percent. Each level crossed is then handled one at a time: old
        /// level 3 reaching 5 processes 4 and then 5, each with analytics, its level-up reward and
        /// level-triggered limited offers.
        /// </summary>
        public void AddExperience(int experience, DateTime now)
        {
            var oldLevel = GetPlayerLevel();
            var oldExp = GetPlayerExpNew(GetPlayerLevel(), GetPlayerLevelPercent());

            int newExp = oldExp + experience;
            var levelData = SetLevelByExp(newExp);

            int _level = levelData.level;

            // Level and percent are written before any reward is handed out. GiveReward calls
            // AddExperience again with the reward's xp, and that nested call has to start from the
            // new level.
            gameState.PlayerData.Level = _level;
            gameState.PlayerData.LevelPercent = levelData.levelPercent;
            var newLevel = GetPlayerLevel();
            
            if (newLevel > oldLevel)
            {
                for (int level = oldLevel + 1; level <= newLevel; level++)
                {
                    Env.gameAnalytics.PROG__LEVEL_UP(level);
                    var levelReward = GetLevelUpReward(level);
                    if (levelReward != null)
                    {
                        GiveReward(levelReward, now, EventSource.Game);
                    }
                    CheckForNewLimitedTimeOffersForLevel(level, now);
                }
                // The counter indexes pvp_find_prices in GetPvpFindPrice, so after a level-up the
                // matchmaking price restarts from the first entry of the new level's list.
                gameState.consecutivePvpFinds = 0;
            }
            // The delta equals the experience argument. It is reported even when zero and even
            // when no level changed.
            _callbackReceiver.OnExperienceChanged(newExp - oldExp);
        }
        #endregion

        #region VictoryPoints
        /// <summary>
        /// Zero is ignored, so no callback fires. Negative values are applied, which lets a loss
        /// lower the total.
        /// </summary>
        public void AddPVPWinPoints(int pointsToAdd)
        {
            if (pointsToAdd != 0)
            {
                gameState.pvpWinPoints += pointsToAdd;
                _callbackReceiver.OnPVPWinPointsChanged(pointsToAdd);
            }
        }
        #endregion

        #region Store items related

        /// <summary>
        /// Validates a client purchase request against reference data: the ids, currency and price
        /// come from the caller. It rejects clan items, traps and items hidden by a chapter promo,
        /// resolves the real bought item and its parent, checks structure through the other
        /// overload, then checks watchdog timers, level locks, the price and the balance.
        /// </summary>
        public bool CanBuyItem(string storeItemId, string itemId, string mainItemId, CountableItemType currency, long price, bool allowConversion, DateTime currentTime, TierCoefficientsRef coeffsRef)
        {
            var storeItem = reference.Get<StoreItemRef>(storeItemId);
            if (storeItem.item is IClanItem)
                return false;

            if (storeItem.item is TrapRef)
                return false;

            if (IsStoreItemLockedByChapter(storeItem, currentTime))
                return false;

            // The timer key defaults to the store item id. Weapon upgrades below switch to the
            // "weapon;upgrade" key built by GetWatchdogItemIdForWeaponUpgrade.
            var watchdogId = storeItem.id;
            // Both start as the store item's own entity; for upgrade kinds they are replaced below
            // by the upgrade and the item it upgrades.
            var itemRef = storeItem.item as EntityRef;
            var mainItem = storeItem.item as EntityRef;

            // A generic weapon-upgrade store entry carries no specific upgrade, so the upgrade and
            // the weapon come from the caller's ids.
            if (storeItem.item is WeaponUpgradeEntityRef)
            {
                itemRef = reference.Get<WeaponUpgradeRef>(itemId);
                mainItem = reference.Get<PlayerWeaponRef>(mainItemId);
                watchdogId = GetWatchdogItemIdForWeaponUpgrade(mainItem, itemRef as WeaponUpgradeRef);
            }
            else if (storeItem.item is WeaponUpgradeRef)
            {
                var upgrade = itemRef as WeaponUpgradeRef;
                mainItem = reference.Get<PlayerWeaponRef>(upgrade.upgradable_item_id);
                watchdogId = GetWatchdogItemIdForWeaponUpgrade(mainItem, upgrade);
            }
            else if (storeItem.item is BaseUpgradeRef)
            {
                var upgrade = itemRef as BaseUpgradeRef;
                mainItem = reference.Get<BaseUnitSetRef>(upgrade.upgradable_item_id);
            }

            //Instant available for HC

            bool instantUpgradeAvaialable = (currency == CountableItemType.hc) && (storeItem.Get_timer() > 0);

            if (!CanBuyItem(itemRef, mainItem, storeItem, false))
                return false;

            var watchdogItem = GetWatchdogItem(watchdogId);

            // An upgrade whose timer is already running can only be bought again with hard
            // currency, to finish it early.
            if ((itemRef is UpgradeRef) && (watchdogItem != null) && (currency != CountableItemType.hc))
                return false;

            // When finishing a running timer, the expected price is computed from the seconds
            // still left through the time-to-HC conversion, not from the store price.
            long remainTimeToBuyPrice = 0L;
            var upgradeWatchdogForBuyTime = !instantUpgradeAvaialable ? null : GetWatchdogItem(watchdogId);
            bool is_upgrade_in_watchdog = instantUpgradeAvaialable && upgradeWatchdogForBuyTime != null;
            if (is_upgrade_in_watchdog)
                remainTimeToBuyPrice = GetConvertedTimeToHCPrice((int)(upgradeWatchdogForBuyTime.ExpirationTime - currentTime).TotalSeconds);

            int playerLevel = GetPlayerLevel();
            if (is_upgrade_in_watchdog)
            {
                // Finishing early needs a positive remaining price and the HC level lock met.
                // Otherwise the normal rule applies: locked when this currency's price is zero or
                // less, or its level lock is above the player.
                if (((remainTimeToBuyPrice <= 0) || (GetLock(storeItem, currency) > playerLevel)))
                    return false;
            }            
            else if (IsPurchaisingLocked(storeItem, currency, playerLevel))
                return false;

            if (is_upgrade_in_watchdog)
            {
                // For an early finish the client price may exceed the remaining-time price but not
                // fall below it. A normal purchase must quote exactly the current price, including
                // any sale price.
                if ((remainTimeToBuyPrice > price) || (price <= 0))
                    return false;
            }
            else if (GetPrice(storeItem, currency) != price)
                return false;

            // && binds tighter than ||, so this reads as (conversion allowed and not affordable
            // even with conversion) or (conversion not allowed and not affordable).
            if (allowConversion && !HasEnoughCurrencyWithConversion(currency, price, coeffsRef) || !allowConversion && !HasEnoughCurrency(currency, price))
                return false;

            return true;
        }

        /// <summary>
        /// Structural purchase check. The bought entity must be the one the store item sells; for
        /// weapon upgrades that is the store item GetStoreItemForWeaponUpgrade resolves.
        /// Already-owned armor is refused, and the rest goes to CanAddItem with the parent id.
        /// mainItem must be non-null, because its id is read at the end.
        /// </summary>
        public bool CanBuyItem(EntityRef buyingItem, EntityRef mainItem, StoreItemRef sItem, bool shouldCheckLevel)
        {
            if (buyingItem is IClanItem)
                return false;

            if (buyingItem is TrapRef)
                return false;

            // The optional level check goes through StoreRules, not through the local
            // IsPurchaisingLocked.
            if (shouldCheckLevel && _storeRules.IsPurchaisingLocked(sItem))
                return false;

            if (buyingItem is WeaponUpgradeRef)
            {
                var storeItem = GetStoreItemForWeaponUpgrade(mainItem as PlayerWeaponRef, buyingItem as WeaponUpgradeRef);
                if (storeItem.id != sItem.id)
                    return false;
            }
            else if (buyingItem.id != sItem.item.id)
            {
                return false;
            }
            if (gameState.Inventory.HasArmor(buyingItem.id))
            {
                return false;
            }
            return CanAddItem(buyingItem.id, mainItem.id);
        }

        /// <summary>
        /// For a weapon the upgrade must appear in that weapon's upgrade list; for anything else
        /// the upgrade's upgradable_item_id must equal the item's id. The upgrade must then also be
        /// neither owned nor locked.
        /// </summary>
        public bool CanAddUpgradeItem(EntityRef upgradableItemRef, UpgradeRef upgradeRef)
        {
            if (upgradableItemRef is PlayerWeaponRef)
            {
                var weapon = upgradableItemRef as PlayerWeaponRef;
                if (!weapon.upgrades.Contains(upgradeRef as WeaponUpgradeRef))
                    return false;
            }
            else if (upgradeRef.upgradable_item_id != upgradableItemRef.id)
                return false;

            return IsUpgradeAvailable(upgradableItemRef.id, upgradeRef.id);
        }

        /// <summary>
        /// Decides by type in a fixed order, so an entity implementing several of these types gets
        /// the first matching rule: clan items are always refused and craft parts are checked
        /// before IAlwaysAddableRef. Upgrades need a non-empty parent id; with the default empty
        /// one they are refused. Types not listed return false.
        /// </summary>
        public bool CanAddItem(string id, string mainItemId = "")
        {
            var item = reference.Find<EntityRef>(id);

            if (item is IClanItem)
                return false;
            if (item is CraftPartRef)
                return CanBeAddedCraftingPart(item as CraftPartRef);
            if (item is IAlwaysAddableRef)
                return true;
            if (item is WeaponRef)
                return gameState.Inventory.CanWeaponBeAdded(id);
            if (item is SupportDroneRef)
                return true;
            if (item is BaseUnitSetRef)
                return gameState.Inventory.CanBaseUnitSetBeAdded(id);
            if (item is UpgradeRef)
            {
                if (string.IsNullOrEmpty(mainItemId))
                    return false;
                var upgradableItem = reference.Find<EntityRef>(mainItemId);
                return CanAddUpgradeItem(upgradableItem, item as UpgradeRef);
            }
            if (item is EarlyUnlockItemRef)
                return gameState.Inventory.CanBeEarlyUnlockItemAdded(id);

            if (item is PVPEventLeagueRef)
                return true;

            if (item is PlayerBodySkinRef) {
                return gameState.Inventory.CanBodySkinBeAdded(id);
            }

            if (item is TrapRef)
                return true;

            return false;
        }

        /// <summary>
        /// Not locked when the store item names no chapter or the chapter is missing from the
        /// reference. Otherwise locked while that chapter's early-unlock promo is active.
        /// </summary>
        public bool IsStoreItemLockedByChapter(StoreItemRef item, DateTime now)
        {
            if (string.IsNullOrEmpty(item.Get_locked_by_chapter()))
                return false;

            var chapter = reference.Find<ChapterRef>(item.Get_locked_by_chapter());
            return chapter != null && IsPromoEarlyUnlockActive(now, chapter);
        }

        /// <summary>
        /// Active while the chapter's unlock date is still in the future, the chapter is not
        /// flagged promo, and the first early-unlock item found for the chapter exists and is not
        /// owned. Buying that early-unlock item therefore ends the lock.
        /// </summary>
        public bool IsPromoEarlyUnlockActive(DateTime now, ChapterRef chapter)
        {
            if (chapter.Get_unlock_date_utc() <= now || chapter.Get_promo())
                return false;
            var allEarlys = reference.GetAll<EarlyUnlockItemRef>();
            var ea = allEarlys.Find(i => string.Equals(i.chapter_id, chapter.id));
            return ea != null && !gameState.Inventory.HasItem(ea.id);
        }

        /// <summary>
        /// Locked only when all four currencies are locked: one currency with a price above zero
        /// and a level lock the player meets is enough to buy.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item)
        {
            var playerLevel = GetPlayerLevel();
            return IsPurchaisingLocked(item, CountableItemType.sc, playerLevel) && IsPurchaisingLocked(item, CountableItemType.hc, playerLevel) && IsPurchaisingLocked(item, CountableItemType.tc, playerLevel) && IsPurchaisingLocked(item, CountableItemType.fc, playerLevel);
        }

        /// <summary>
        /// A price of zero or less means the item is not sold for that currency.
        /// </summary>
        public bool IsPurchaisingLocked(StoreItemRef item, CountableItemType currency, int playerLevel) { return GetPrice(item, currency) <= 0 || GetLock(item, currency) > playerLevel; }

        public bool HasEnoughCurrency(CountableItemType currency, long price) { return GetLackOfCurrency(currency, price) <= 0; }

        /// <summary>
        /// Only the shortfall is converted. With a price of 150 and 100 in hand, the missing 50 is
        /// priced in hard currency and the player must have that much HC.
        /// </summary>
        public bool HasEnoughCurrencyWithConversion(CountableItemType currency, long price, TierCoefficientsRef coeffsRef)
        {
            if (HasEnoughCurrency(currency, price))
                return true;
            var currencyToConvert = GetLackOfCurrency(currency, price);
            return CanConvertCurrency(currency, currencyToConvert, coeffsRef);
        }

        public bool CanConvertCurrency(CountableItemType currency, long amount, TierCoefficientsRef coeffsRef)
        {
            if (IsConversionToHCAvailable(currency, amount))
            {
                long hcPrice = GetConvertedHCPrice(currency, coeffsRef, amount);
                return HasEnoughCurrency(CountableItemType.hc, hcPrice);
            }

            return false;
        }

        /// <summary>
        /// Casting the enum converts by numeric value, so the CountableItemType currency values
        /// have to match the ConversionType values.
        /// </summary>
        public bool IsConversionToHCAvailable(CountableItemType currency, long amount) { return IsConvertionAvailable((ConversionType)currency, ConversionType.hc, amount); }

        public long GetConvertedHCPrice(CountableItemType currency, TierCoefficientsRef coeffs, long amount) { return GetConvertedValue((ConversionType)currency, coeffs, ConversionType.hc, amount); }

        /// <summary>
        /// Returns how much is missing, clamped at zero. Price 150 against a balance of 100 gives
        /// 50. Currencies outside the four handled here return 0, so HasEnoughCurrency is true for
        /// them.
        /// </summary>
        public long GetLackOfCurrency(CountableItemType currency, long price)
        {
            long ret = 0;
            switch (currency)
            {
            case CountableItemType.sc:
                ret = price - SoftCurrency;
                break;
            case CountableItemType.hc:
                ret = price - HardCurrency;
                break;
            case CountableItemType.tc:
                ret = price - ThirdCurrency;
                break;
            case CountableItemType.fc:
                ret = price - FourthCurrency;
                break;
            default:
                return 0;
            }
            return ret <= 0 ? 0 : ret;
        }

        /// <summary>
        /// Tier used for fuse-price conversion. A drone takes it from its current level, a drone
        /// weapon from its own field, and a star-rated item from its star count; anything else is
        /// 1.
        /// </summary>
        public float GetTierFuse(EntityRef item)
        {
            if (item is SupportDroneRef)
            {
                var nextLevel = GetCurrentUpgradableLevel<SupportDroneLevelRef>(item, -1);
                return nextLevel.tier_for_fuse_conversion_formula;
            }
            if (item is SupportDroneWeaponRef)
            {
                var weapon = item as SupportDroneWeaponRef;
                return weapon.tier_for_fuse_conversion_formula;
            }
            if (item is IStarsRef)
            {
                return (item as IStarsRef).stars;
            }
            return 1;
        }

		/// <summary>
		/// Tier used in price formulas. Note that the drone branch expects a drone level entity
		/// rather than the drone itself. Star-rated items use stars, and the default is 1.
		/// </summary>
		public float GetTier(EntityRef item)
        {
            if (item is SupportDroneLevelRef)
            {
                return (item as SupportDroneLevelRef).tier_for_formula;
            }
            if (item is SupportDroneWeaponRef)
            {
                var weapon = item as SupportDroneWeaponRef;
                return weapon.tier_for_formula;
            }
            if (item is IStarsRef)
            {
                return (item as IStarsRef).stars;
            }
            return 1;
        }

		/// <summary>
		/// Uses the brackets tagged with this event id, or the untagged ones when none are tagged.
		/// A bracket matches when the player's victory points and real-money spending meet its
		/// minimums. Brackets with an AP minimum also need their parent event to be the current or
		/// the last finished event. Among matches the best is chosen below.
		/// </summary>
		public PVPEventBracketRef GetLeaderboardBracketForEvent(string event_id) {
            var all_brackets = reference.GetAll<PVPEventBracketRef>();
            var allBracketsWithId = all_brackets.FindAll(b => string.Equals(b.specialEventID, event_id));
            var allBracketsWithoutId = all_brackets.FindAll(b => string.IsNullOrEmpty(b.specialEventID));
            var allBrackets = allBracketsWithId.Count <= 0 ? allBracketsWithoutId : allBracketsWithId;
            var allMatchedBrackets = new List<PVPEventBracketRef>();
            foreach (var bracket in allBrackets) {
                if (bracket.minVP <= gameState.pvpWinPoints && bracket.minSpentMoney <= gameState.PlayerData.RealMoneySpent) {
                    if (bracket.minAPInParentEvent <= 0) {
                        allMatchedBrackets.Add(bracket);
                    } else {
                        var isCurrentEvent = !string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName) && string.Equals(gameState.PlayerData.CurrentEventName, bracket.parentEventID);
                        if (isCurrentEvent || string.Equals(gameState.PlayerData.LastFinishedEventName, bracket.parentEventID)) {
                            // AP comes from the live event only when the parent is the current
                            // event and gameState.AP is positive; otherwise the AP saved at the
                            // end of the last finished event is used.
                            var apInEvent = gameState.AP <= 0 || !isCurrentEvent ? gameState.PlayerData.APInLastFinishedEvent : gameState.AP;
                            if (bracket.minAPInParentEvent <= apInEvent) {
                                allMatchedBrackets.Add(bracket);
                            }
                        }
                    }
                }
            }

            // Picks the highest bracket by minAPInParentEvent, then minSpentMoney, then minVP. For
            // example (AP 0, money 5, VP 10) beats (AP 0, money 5, VP 3). A full tie keeps the
            // earlier bracket.
            PVPEventBracketRef maxBracket = null;
            foreach (var matchedBracket in allMatchedBrackets) {
                if (maxBracket == null ||
                    matchedBracket.minAPInParentEvent >  maxBracket.minAPInParentEvent ||
                    matchedBracket.minAPInParentEvent == maxBracket.minAPInParentEvent && matchedBracket.minSpentMoney >  maxBracket.minSpentMoney ||
                    matchedBracket.minAPInParentEvent == maxBracket.minAPInParentEvent && matchedBracket.minSpentMoney == maxBracket.minSpentMoney && matchedBracket.minVP > maxBracket.minVP) {
                    maxBracket = matchedBracket;
                }
            }
            // Returns null when no bracket matches.
            return maxBracket;
        }

        /// <summary>
        /// For bracket events, a score below the qualification threshold yields -1, meaning no
        /// rank. Any other event, or an unknown id, returns the rank unchanged.
        /// </summary>
        public long CheckForRewards(long value, long entryValueRank, string eventId)
        {
            var evRef = reference.Find<PVPEventRef>(eventId);
            if (evRef != null && evRef.eventType == EventType.PVPBracketEvent)
            {
                var basniedBracketMinVictoryPoints = RefUtils.GetInt(reference, "qualification_pvp_bracketed_event_points");
                if (value < basniedBracketMinVictoryPoints)
                    return -1L;
            }
            return entryValueRank;
        }

        /// <summary>
        /// Short-range matchmaking power is the higher of the best assault weapon and the best
        /// heavy weapon scaled by its multiplier. For example, heavy 1000 with multiplier 1.5 gives
        /// 1500. The scaled value is truncated to int.
        /// </summary>
        public long GetPowerForMatchShortRange()
        {
            long maxItem = GetMaxPowerFromWeapons(WeaponType.Assault);
            long heavyItem = ((int)(GetMaxPowerFromWeapons(WeaponType.Heavy) * consts.heavyMMMultiplayer));

            return Math.Max(maxItem, heavyItem);
        }

        /// <summary>
        /// Opponent weapon power is its base power plus one term per installed upgrade. An upgrade
        /// that targets this weapon adds its own power; any other adds the weapon's power-by-level
        /// entry for the upgrade's level. A null weapon gives 0.
        /// </summary>
        public long GetPowerForOpponentWeapon(PlayerWeaponRef iPowerRef, UpgradesData weaponUpgrades)
        {
            long ret = 0;
            if (iPowerRef != null)
            {
                ret = (long)iPowerRef.power;
                List<UpgradeRef> upgradesRef = InventoryUtils.GetUpgradesRef<UpgradeRef>(reference, weaponUpgrades);
                foreach (var upgradeRef in upgradesRef)
                {
                    if (upgradeRef.upgradable_item_id == iPowerRef.id)
                        ret += (long)upgradeRef.power;
                    else
                        ret += (long)iPowerRef.upgradePowerByLevel[upgradeRef.level];
                }

            }
            return ret;
        }


        public long GetPowerForMatchLongRange()
        {
            long maxItem = GetMaxPowerFromWeapons(WeaponType.Sniper);
            long energyItem = ((int)(GetMaxPowerFromWeapons(WeaponType.Energy) * consts.energyMMMultiplayer));

            return Math.Max(maxItem, energyItem);
        }

        /// <summary>
        /// Looks up a base parameter for this upgrade type at the tier implied by the same upgrade
        /// set.
        /// </summary>
        double GetBaseUpgradesValue(UpgradeType type, UpgradesData upgrades)
        {
            var tier = InventoryUtils.GetBaseTier(reference, upgrades);
            var parameter = InventoryUtils.GetBaseParameter(reference, type, tier, upgrades);
            return parameter;
        }

        int GetAILevel(UpgradesData upgrades)
        {
            int val = (int)GetBaseUpgradesValue(UpgradeType.base_parameter_ai_level, upgrades);
            return val;
        }

        int GetSentryGunLevel(UpgradesData upgrades)
        {
            int val = (int)GetBaseUpgradesValue(UpgradeType.base_parameter_sentry_gun_level, upgrades);
            return val;
        }

        /// <summary>
        /// Health is the base-upgrade parameter plus the player level's bonus, truncated to int.
        /// </summary>
        int GetPlayerHealth(UpgradesData upgrades, PlayerLevelRef playerLevelRef)
        {
            double val = GetBaseUpgradesValue(UpgradeType.base_parameter_player_health, upgrades);
            val += playerLevelRef.level_health;

            return (int)(val);
        }

        /// <summary>
        /// Highest power among owned weapons of the given type; 0 when the player owns none.
        /// </summary>
        long GetMaxPowerFromWeapons(WeaponType wType)
        {
            long ret = 0;

            var weaponsList = InventoryUtils.GetListWeaponsOfType(reference, gameState.Inventory, wType);
            foreach (var weapon in weaponsList)
            {
                var power = InventoryUtils.GetPower(reference, weapon, gameState.Inventory);
                if (power > ret)
                    ret = power;
            }
            return ret;
        }

        /// <summary>
        /// Returns the first box in list order that StoreRules reports as available, or null. It
        /// reads the global Env.play.reference rather than this instance's reference.
        /// </summary>
        public MysteryBoxRef GetAvailableMysteryBox(List<string> mb_ids)
        {
            foreach (var mb_id in mb_ids)
            {
                var data = Env.play.reference.Get<MysteryBoxRef>(mb_id);
                if (_storeRules.IsItemAvailable(data))
                    return data;
            }
            return null;
        }

        /// <summary>
        /// Segmentation filter for store content; entities that are not segmented are always shown.
        /// Weapon-ownership rules, craft-part ranges and a real-money window must all pass. A store
        /// item with a craft recipe whose ingredients the player partly holds skips the
        /// mission-visibility rules. Finally the item hides after one mission is completed, or
        /// until another one is.
        /// </summary>
        public bool IsItemAvailable(EntityRef item)
        {
            var segmentatedItem = item as SegmentatedEntityRef;
            if (segmentatedItem == null)
                return true;

            // A "some" list passes when it is null or empty, or when at least one listed weapon's
            // ownership matches the flag. An "all" list passes only when every listed weapon
            // matches.
            if (!CheckWeaponsOwnershipSome(true, segmentatedItem.Get_owns_guns_some()))
                return false;
            if (!CheckWeaponsOwnershipAll(true, segmentatedItem.Get_owns_guns_all()))
                return false;
            if (!CheckWeaponsOwnershipSome(false, segmentatedItem.Get_not_owns_guns_some()))
                return false;
            if (!CheckWeaponsOwnershipAll(false, segmentatedItem.Get_not_owns_guns_all()))
                return false;

            // The three recipe and part-count lists are parallel by index. With no recipes the
            // check passes; otherwise at least one recipe's first ingredient count must lie
            // strictly between its bounds. For example, bounds 2 and 10: a count of 5 passes, 2 or
            // 10 does not.
            bool canCraft = segmentatedItem.Get_craft_weapon_recipe().Count == 0;
            for (int i = 0; i < segmentatedItem.Get_craft_weapon_recipe().Count; i++)
            {
                var itemCount = _storeRules.GetCountableItemCount(reference.Get<CraftRecipeRef>(segmentatedItem.Get_craft_weapon_recipe()[i]).ingredients[0].craftPartId);
                if (itemCount < segmentatedItem.Get_have_less_than_x_parts()[i] && itemCount > segmentatedItem.Get_have_more_than_x_parts()[i])
                    canCraft = true;
            }
            if (!canCraft)
                return false;

            // The spending window applies only when both bounds are non-zero, and it is exclusive.
            // With bounds 10 and 50, spending 10 or 50 hides the item and 11 to 49 shows it.
            if (segmentatedItem.Get_money_spent_more_than_x() != 0 && segmentatedItem.Get_money_spent_less_than_x() != 0)
                if (gameState.PlayerData.RealMoneySpent <= segmentatedItem.Get_money_spent_more_than_x() || gameState.PlayerData.RealMoneySpent >= segmentatedItem.Get_money_spent_less_than_x())
                    return false;

            StoreItemRef sStoreItem = item as StoreItemRef;
            if (sStoreItem != null && sStoreItem.craftRecipe != null)
            {
                // as we show item for craft - this restrictions don't work for such item
                if (_storeRules.GetAmountOfIngredients(sStoreItem.craftRecipe) > 0)
                    return true;
            }
            
            // Ids are read before the craft-item exit is taken, but they only hide the item when
            // that exit did not return.
            var hiddenAfterMissionID = segmentatedItem.Get_hidden_after_mission();
            var hiddenBeforeMissionID = segmentatedItem.Get_hidden_before_mission();

            if (!string.IsNullOrEmpty(hiddenAfterMissionID))
                if (IsMissionCompleted(hiddenAfterMissionID))
                    return false;

            if (!string.IsNullOrEmpty(hiddenBeforeMissionID))
                if (!IsMissionCompleted(hiddenBeforeMissionID))
                    return false;

            return true;
        }
        
        public long GetCountableItemCount(string id) {
            return gameState.Inventory.GetCountableItemCount(id);
        }
        
        /// <summary>
        /// Null passes; otherwise every listed id must have ownership equal to `owns`. An empty
        /// list also passes.
        /// </summary>
        bool CheckWeaponsOwnershipAll(bool owns, List<string> ids)
        {
            if (ids == null) return true;
            foreach (var id in ids)
            {
                if (gameState.Inventory.HasWeapon(id) != owns)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Null or empty passes; otherwise at least one id must have ownership equal to `owns`.
        /// </summary>
        bool CheckWeaponsOwnershipSome(bool owns, List<string> ids)
        {
            if ((ids == null) || (ids.Count == 0)) return true;
            foreach (var id in ids)
            {
                if (gameState.Inventory.HasWeapon(id) == owns)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Picks a random static bot and returns its id, or null when the random pick gives null.
        /// </summary>
        public string GetRandomBot()
        {
            var randomBot = UnityExtensions.GetRandom(reference.GetAll<StaticBotRef>());
            var item = randomBot == null ? null : randomBot.id;
            return item;
        }

        /// <summary>
        /// Greedy bot base builder. It starts from the unit set's power and walks bot upgrades in
        /// the order given, stopping once the running tier reaches the weapon power. For each
        /// parameter it keeps the strongest upgrade seen and adds only the gain over the previous
        /// one. For example, set 100 and weapon 150: health 20 gives 120, then health 35 gives 135.
        /// </summary>
        public UpgradesData GetBotBaseUpgrades(long weaponPower, string unitSetId)
        {
            var upgrades = new UpgradesData();
            var botSet = reference.Get<BaseUnitSetRef>(unitSetId);
            var upgradeRefs = BaseUpgradeRef.GetAllUpgradesForBots(reference);
            if (upgradeRefs == null)
                return upgrades;
            

            var currentUpgrades = new Dictionary<UpgradeType, long>();

            var currentBaseTier = botSet.power;

            foreach (var upgrade in upgradeRefs)
            {
                // The stop check runs before each upgrade, so the final tier can overshoot the
                // weapon power by the last upgrade's gain.
                if(weaponPower <= currentBaseTier) {
                    break;
                }
                    
                long upgradePrice;
                
                // On a parameter's first appearance TryGetValue leaves upgradePrice at 0, so the
                // branch below adds the upgrade's full power and writes the same id again.
                if (!currentUpgrades.TryGetValue(upgrade.parameter_id, out upgradePrice))
                {
                    currentUpgrades.Add(upgrade.parameter_id, upgrade.power);
                    upgrades.Add(upgrade.parameter_id, upgrade.id);
                }

                if (upgrade.power > upgradePrice)
                {
                    currentBaseTier += upgrade.power - upgradePrice;
                    upgrades[upgrade.parameter_id] = upgrade.id;
                    currentUpgrades[upgrade.parameter_id] = upgrade.power;
                }
            }
            
            return upgrades;
        }

        /// <summary>
        /// A positive sale price overrides the regular one. An unhandled currency yields
        /// long.MaxValue from GetNewPrice, which is positive and is returned.
        /// </summary>
        public long GetPrice(StoreItemRef item, CountableItemType currency)
        {
            var newPrice = GetNewPrice(item, currency);
            if (newPrice > 0)
                return newPrice;
            return GetRegularPrice(item, currency);
        }

        public long GetNewPrice(StoreItemRef item, CountableItemType currency)
        {
            switch (currency)
            {
            case CountableItemType.sc:
                return item.Get_new_price_SC();
            case CountableItemType.hc:
                return item.Get_new_price_HC();
            case CountableItemType.tc:
                return item.Get_new_price_TC();
            case CountableItemType.fc:
                return item.Get_new_price_FC();
            }
            // long.MaxValue for an unhandled currency means no balance can ever match or cover the
            // price.
            return long.MaxValue;
        }

        public long GetRegularPrice(StoreItemRef item, CountableItemType currency)
        {
            switch (currency)
            {
            case CountableItemType.sc:
                return item.Get_price_SC();
            case CountableItemType.hc:
                return item.Get_price_HC();
            case CountableItemType.tc:
                return item.Get_price_TC();
            case CountableItemType.fc:
                return item.Get_price_FC();
            }
            return long.MaxValue;
        }

        /// <summary>
        /// Player level required for buying with this currency; an unhandled currency has no lock
        /// (0).
        /// </summary>
        public int GetLock(StoreItemRef item, CountableItemType currency)
        {
            switch (currency)
            {
            case CountableItemType.sc:
                return item.Get_level_lock_SC();
            case CountableItemType.hc:
                return item.Get_level_lock_HC();
            case CountableItemType.tc:
                return item.Get_level_lock_TC();
            case CountableItemType.fc:
                return item.Get_level_lock_FC();
            }

            return 0;
        }

        /// <summary>
        /// Called by StoreRules to grant a store item; true means this vendor handled the entity.
        /// Types are tested in order, so an entity that is both countable and a currency takes the
        /// countable path. Currencies add the store amount and are tagged IAP when fromIap. League
        /// entries are accepted without any state change. Clan items and unlisted types return
        /// false.
        /// </summary>
        public bool AddStoreItem(StoreItemRef storeItem, bool fromIap, bool withAnalytic, EventSource eventSource, string sourceOverride)
        {
            var item = storeItem.item as EntityRef;
            if (item is IClanItem)
                return false;

            if (item is EarlyUnlockItemRef)
            {
                AddBoughtEarlyUnlock(storeItem, withAnalytic, sourceOverride);
                return true;
            }
            if (item is ArmorRef)
            {
                AddBoughtArmor(storeItem, withAnalytic, eventSource, sourceOverride);
                return true;
            }
            if (item is PlayerWeaponRef)
            {
                AddBoughtWeapon(storeItem, withAnalytic, eventSource, sourceOverride);
                return true;
            }
            if (item is SupportDroneRef)
            {
                AddBoughtSupportDrone(storeItem, withAnalytic);
                return true;
            }
            if (item is SupportDroneWeaponRef)
            {
                AddBoughtSupportDroneWeapon(storeItem, withAnalytic, eventSource, sourceOverride);
                return true;
            }
            if (item is BaseUnitSetRef)
            {
                AddBoughtBaseUnitSet(storeItem, withAnalytic);
                return true;
            }
            if (item is ICountableRef)
            {
                AddBoughtCountable(storeItem, withAnalytic, eventSource, sourceOverride);
                return true;
            }
            if (item is CurrencyRef)
            {
                AddCurrency(storeItem.Get_amount(), CountableItem.fromString(item.id), fromIap ? EventSource.IAP : eventSource, withAnalytic, sourceOverride);
                return true;
            }
            if (item is PlayerBodySkinRef)
            {
                AddBoughtBodySkin(storeItem, withAnalytic, eventSource, sourceOverride);
                return true;
            }

            if (item is PVPEventLeagueRef)
                return true;

            return false;
        }
        #endregion

        #region Server time related
        public void SetLastRequestTime(DateTime lastRequestSendingTime) { gameState.lastRequestTime = lastRequestSendingTime; }

        #endregion

        #region Cheats

        /// <summary>
        /// Adds an armor with a fresh ArmorData, without purchase checks.
        /// </summary>
        public void AddCheatArmor(string id)
        {
            gameState.Inventory.AddArmor(CreateArmorData(id));
        }

        /// <summary>
        /// Converts the currency enum to its countable id and reads the count through StoreRules.
        /// </summary>
        public long GetAmount(CountableItemType type)
        {
            return GetAmount(CountableItem.id(type));
        }

        public long GetAmount(string id)
        {
            return _storeRules.GetCountableItemCount(id);
        }

        /// <summary>
        /// Adds mission damage to the equipped armor. While the total stays below durability it
        /// accumulates; a total that rounds to the durability breaks the armor. With durability 10:
        /// 7+2=9 keeps it, 7+3.4=10.4 removes it, 7+3.6=10.6 changes nothing and returns false.
        /// Zero damage returns true; no equipped armor returns false.
        /// </summary>
        public bool SetArmorSufferedDamageAfterMission(float sufferedDamage)
        {
            if (sufferedDamage == 0f)
                return true;
            var armorEquipped = gameState.Inventory.GetEquippedArmor();
            if (armorEquipped != null)
            {
                var fullDamage = armorEquipped.SufferedDamage + sufferedDamage;
                var item = reference.Find<ArmorRef>(armorEquipped.Id);
                if (item.durability > fullDamage)
                {
                    armorEquipped.SufferedDamage += sufferedDamage;
                    return true;
                }
                // Adding 0.5 before truncating rounds half-up, so 10.4 and 10 both become 10 and
                // count as equal.
                if ((int)(item.durability + 0.5f) == (int)(fullDamage + 0.5f))
                {
                    gameState.Inventory.RemoveEquippedArmor();
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region Armor and Weapons

        /// <summary>
        /// Equips with analytics enabled.
        /// </summary>
        public void EquipItem(string id, int inventoryIndex)
        {
            EquipItem(id, inventoryIndex, true);
        }
            
        public void EquipItem(string id, int inventoryIndex, bool withAnalytic)
        {
            // The gate goes through StoreRules, which decides whether the item can be equipped at
            // this inventory slot.
            if (!_storeRules.CanItemBeEquipped(id, inventoryIndex)) {
                return;
            }

            var item = reference.Get<EntityRef>(id);
            
            // Armor and body skins are equipped directly and reported; weapons go through
            // EquipWeapon, which handles replacing the weapon of the same type.
            if (item is ArmorRef) {
                gameState.Inventory.EquipArmor(item.id);
                _callbackReceiver.OnEquipItem(id);
                return;
            }

            var weaponItem = item as PlayerWeaponRef;
            if (weaponItem != null)
            {
                EquipWeapon(weaponItem.id);
                return;
            }

            var unitSet = item as BaseUnitSetRef;
            if (unitSet != null)
            {
                // This branch does not return, so execution continues into the checks below.
                gameState.Inventory.EquipBaseUnitSet(item.id);
                _callbackReceiver.OnEquipItem(id);
            }

            var supportDroneWeapon = item as SupportDroneWeaponRef;
            if (supportDroneWeapon != null)
            {
                // Drone weapons are addressed by inventory slot, not by id, because several stacks
                // of one weapon can exist.
                EquipSupportDroneWeapon(inventoryIndex);
                return;
            }

            var playerSkinItem = item as PlayerBodySkinRef;
            if (playerSkinItem != null)
            {
                gameState.Inventory.EquipBodySkin(item.id);
                _callbackReceiver.OnEquipItem(id);
                return;
            }
        }

        /// <summary>
        /// Dispatches to the inventory's check for armor, weapons, unit sets, drone weapons and
        /// body skins; any other type can always be equipped.
        /// </summary>
        public bool CanItemBeEquipped(string id, int inventoryIndex) {
            var entity = reference.Get<EntityRef>(id);
            if (entity is ArmorRef) {
                return gameState.Inventory.CanArmorBeEquipped(entity.id);
            }
            if (entity is PlayerWeaponRef) {
                return gameState.Inventory.CanWeaponBeEquipped(entity.id);
            }
            if (entity is BaseUnitSetRef) {
                return gameState.Inventory.CanBaseUnitSetBeEquipped(entity.id);
            }
            if (entity is SupportDroneWeaponRef) {
                return gameState.Inventory.CanSupportDroneWeaponBeEquipped(inventoryIndex);
            }
            if (entity is PlayerBodySkinRef) {
                return gameState.Inventory.CanBodySkinBeEquipped(entity.id);
            }
            return true;
        }

    #endregion

        #region Missions
        /// <summary>
        /// Clears per-session state before a new game: active mission, duel, challenge and bot. The
        /// endless reward index goes back to -1, which makes GenerateDrop roll randomly.
        /// </summary>
        public void StartGame()
        {
            if (gameState.ActiveMissionID != null)
                gameState.ActiveMissionID = null;

            ResetEndlessModeRewardIndex();

            if (gameState.ActiveDuelData != null)
                gameState.ActiveDuelData = null;

            if (gameState.ActiveChallengeDuelData != null)
                gameState.ActiveChallengeDuelData = null;
            gameState.PvPBot = string.Empty;
        }

        /// <summary>
        /// Walled-garden bot missions behave like PVP: they cost one energy unless PVP is free in
        /// the tutorial, and they reset the matchmaking find counter.
        /// </summary>
        public void StartMission(string missionID, DateTime startTime)
        {
            if (reference.Find<PVPWalledGardenBotRef>(missionID) != null)
            {
                if (!gameState.TutorialData.PVPIsFree()) {
                    ConsumeOneEnergy(startTime);
                }
                gameState.consecutivePvpFinds = 0;
            }

            // Set before preloading ad offers, because GetCVAOffer reads ActiveMissionID to find
            // the mission.
            gameState.ActiveMissionID = missionID;
            gameState.LastPlayedMissionID = missionID;
            
            if (AAds_Wrapper.Instance != null)
            {
                // Preloads the offers for both outcomes, since the result is not known yet.
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAOffer(true));
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAOffer(false));
            }

        }

        /// <summary>
        /// Counts upgrade levels rather than installed upgrades. Each installed upgrade counts its
        /// parent chain plus itself, so one upgrade with two parents counts 3. Items that are
        /// neither an owned weapon nor an owned unit set give 0.
        /// </summary>
        public int GetUpgradesNumber(string itemId)
        {
            if (!gameState.Inventory.HasWeapon(itemId) && !gameState.Inventory.HasUnitSet(itemId))
                return 0;
            var count = 0;
            foreach (var upgradeValue in gameState.Inventory.GetUpgrades(itemId))
            {
                var upgrade = reference.Get<UpgradeRef>(upgradeValue.Value);
                count += upgrade.parent_levels_count + 1;
            }
            return count;
        }
        #endregion

        #region Cheats
        /// <summary>
        /// Flags are applied in a fixed order. A reset comes after adding weapons, parts and a
        /// level, so with both set the additions are wiped and the drone returns to level 1.
        /// </summary>
        void CheatSupportDrone(Cheat cheat)
        {
            if (cheat.addSupportDroneWeapon != null)
                CheatAddSupportDroneWeapon(cheat.addSupportDroneWeapon);
            if(cheat.addCraftPart != null)
                CheatAddCraftPart(cheat.addCraftPart);
            if (cheat.setSupportDroneLevel > 0)
                CheatSetSupportDroneLevel(cheat.setSupportDroneLevel);
            if (cheat.unequipAllSupportDroneWeapons)
                CheatUnequipAllSupportDroneWeapons();
            if (cheat.resetSupportDrone)
                CheatResetSupportDrone();
            if (cheat.upgradeEquippedDroneWeapons)
                CheatUpgradeEquippedDroneWeapons();
        }

        void CheatAddSupportDroneWeapon(string droneWeaponId)
        {
            gameState.Inventory.AddSupportDroneWeapon(droneWeaponId);
            _callbackReceiver.OnAddSupportDroneWeapon(droneWeaponId);
            
        }

        void CheatAddCraftPart(string craftPartId)
        {
            gameState.Inventory.AddCountableItem(craftPartId);
        }

        /// <summary>
        /// Sets drone XP to the requirement of the entry with the given level number; it assumes
        /// such an entry exists.
        /// </summary>
        void CheatSetSupportDroneLevel(int level)
        {
            var lvlRef = reference.GetAll<SupportDroneLevelRef>().Find(l => l.level == level);
            gameState.Inventory.SetSupportDroneXp(lvlRef.xp_req);
        }

        void CheatUnequipAllSupportDroneWeapons()
        {
            gameState.Inventory.UnequipAllSupportDroneWeapons();
        }

        /// <summary>
        /// Unequips, deletes all drone weapons and craft parts, then puts the drone at level 1.
        /// </summary>
        void CheatResetSupportDrone()
        {
            CheatUnequipAllSupportDroneWeapons();
            gameState.Inventory.ClearAllDroneWeapons();
            gameState.Inventory.RemoveAllCountableItemsOfType<CraftPartRef>(reference);
            CheatSetSupportDroneLevel(1);
        }

        /// <summary>
        /// For each equipped drone weapon it chooses a level entry of that weapon. The first entry
        /// is taken, then replaced by any entry with higher power that is still below the drone
        /// level's power. The weapon's XP is set to that entry's requirement.
        /// </summary>
        void CheatUpgradeEquippedDroneWeapons()
        {
            var equipedWeapons = gameState.Inventory.GetEquippedSupportDroneWeaponsIndexes().ToList();
            var currentDroneRef = GetCurrentSupportDroneRef();
            var droneLevelRef = GetCurrentUpgradableLevel<SupportDroneLevelRef>(currentDroneRef, 0);
            var dronelevels = reference.GetAll<SupportDroneWeaponLevelRef>();
            
            for (int i = 0; i < equipedWeapons.Count; i++)
            {
                var weapon = equipedWeapons[i];
                var itemId = gameState.Inventory.GetSupportDroneWeaponId(weapon);

                SupportDroneWeaponLevelRef nextLevel = null;
                for (int j = 0; j < dronelevels.Count; j++)
                {
                    var level = dronelevels[j];
                    if (level.item_id != itemId)
                        continue;
                    if (nextLevel == null || (nextLevel.power < level.power && level.power < droneLevelRef.power))
                        nextLevel = level;
                }
                gameState.Inventory.SetSupportDroneWeaponXp(weapon, nextLevel.xp_req);
            }
        }
        #endregion

        #region Missions
        /// <summary>
        /// A mission is available when it is not completed, or when it is the current mission of
        /// its set and its repeat timer has run out. It must also have its weapon requirement met
        /// and not be locked by the mission tree or by obsolescence.
        /// </summary>
        bool IsMissionAvailable(string id, DateTime utcNow)
        {
            return (!IsMissionCompleted(id) || (IsMissionCurrentMissionInSet(id) && !IsMissionLockedByTimer(id, utcNow))) && IsMissionRequirementsMet(id) && !IsMissionLocked(id);
        }

        public bool IsMissionLockedByTimer(string id, DateTime utcNow) { return IsMissionLockedByTimer(id, utcNow, gameState.PlayerData.CompletedMissions_02); }

        /// <summary>
        /// Only missions with a reset timer can be timer-locked, and only while now is before
        /// completion time plus reset_timer seconds. A completion record that is not a repeatable
        /// record gives null from the cast and counts as unlocked.
        /// </summary>
        public bool IsMissionLockedByTimer(string id, DateTime utcNow, List<CompletedMissionData> completedMissions)
        {
            var mission = reference.Get<MissionRef>(id);
            // Repeat mission after time
            if (mission.reset_timer > 0)
            {
                var completedMission = completedMissions.Find(m => m.Id == mission.id) as CompletedRepeatableMissionData;
                if (completedMission != null)
                {
                    var unbockTime = completedMission.CompletionTime + new TimeSpan(0, 0, mission.reset_timer);
                    if (utcNow < unbockTime)
                        return true;
                }
            }
            return false;
        }

        public bool IsMissionCompleted(string id) { return IsMissionCompleted(id, gameState.PlayerData.CompletedMissions_02); }

        /// <summary>
        /// Linear search by id over the completion records.
        /// </summary>
        public bool IsMissionCompleted(string id, ICollection<CompletedMissionData> completedMissions)
        {
            foreach (var completedMission in completedMissions)
            {
                if (completedMission.Id == id)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Trial missions and missions without a required weapon type always pass. Otherwise the
        /// equipped weapon of that type must exist and reach the required power.
        /// </summary>
        public bool IsMissionRequirementsMet(string id)
        {
            bool ret = true;
            var mission = reference.Get<MissionRef>(id);
            if (mission.mission_type != MissionType.trial && mission.weapon_required != WeaponType.Undefined)
            {
                var weapon = GetEquippedWeaponByType(mission.weapon_required);
                if (weapon != null)
                {
                    ret = InventoryUtils.GetPower(reference, weapon, gameState.Inventory) >= mission.weapon_power_required;
                }
                else
                {
                    ret = false;
                }
            }
            return ret;
        }

        bool IsMissionLocked(string id) { return IsMissionLocked(id, gameState.PlayerData.CompletedMissions_02); }

        /// <summary>
        /// Locked when any tree parent is not completed, or when any completed mission lists this
        /// one in its obsolete list.
        /// </summary>
        public bool IsMissionLocked(string id, ICollection<CompletedMissionData> completedMissions)
        {
            var earned = new List<string>();
            foreach (var missionData in completedMissions)
                earned.Add(missionData.Id);

            if (!IsTreeNodeRefParentsEarned(id, earned))
                return true;

            foreach (var missionId in earned)
                if (IsMissionLockedByOther(id, missionId))
                    return true;

            return false;
        }

        /// <summary>
        /// Every parent node must be among the completed ids; a node without parents passes.
        /// </summary>
        bool IsTreeNodeRefParentsEarned(string id, ICollection<string> earned)
        {
            var ret = reference.Get<TreeNodeRef>(id);
            foreach (var parent in ret.Parents)
            {
                if (!earned.Contains(parent.id))
                    return false;
            }
            return true;
        }

        bool IsMissionLockedByOther(string baseMission, string lockedByMission)
        {
            var missionRef = reference.Get<MissionRef>(lockedByMission);
            return missionRef.obsolete_missions_list.Contains(baseMission);
        }
        #endregion

        /// <summary>
        /// A limited-time offer tied to a level starts as a watchdog item that expires
        /// duration_hours after reaching that level. Offers with level 0 or less never trigger
        /// here.
        /// </summary>
        private void CheckForNewLimitedTimeOffersForLevel(int level, DateTime now)
        {
            foreach (var offerRef in reference.GetAll<LimitedTimeOfferRef>())
            {
                if (offerRef.level > 0 && offerRef.level == level)
                {
                    AddWatchdogItem(offerRef.id, now.AddHours(offerRef.duration_hours));
                }
            }
        }

        /// <summary>
        /// Same as the level variant, but triggered by completing the named mission; offers without
        /// a mission id are skipped.
        /// </summary>
        private void CheckForNewLimitedTimeOffersForMission(MissionRef mission, DateTime now)
        {
            foreach (var offerRef in reference.GetAll<LimitedTimeOfferRef>())
            {
                if (!string.IsNullOrEmpty(offerRef.mission_id) && offerRef.mission_id == mission.id)
                {
                    AddWatchdogItem(offerRef.id, now.AddHours(offerRef.duration_hours));
                }
            }
        }

        #region Inventory

        /// <summary>
        /// Narrower than CanAddItem: only always-addable items, weapons and body skins can be
        /// crafted; clan items and other types cannot.
        /// </summary>
        public bool CanCraftItem(EntityRef itemRef)
        {
            if (itemRef is IClanItem)
                return false;
            if (itemRef is IAlwaysAddableRef)
                return true;
            if (itemRef is WeaponRef)
                return gameState.Inventory.CanWeaponBeAdded(itemRef.id);
            if (itemRef is PlayerBodySkinRef)
                return gameState.Inventory.CanBodySkinBeAdded(itemRef.id);
            return false;
        }

        /// <summary>
        /// A craft part can be added when any linked store item is always addable. Otherwise it is
        /// refused if, for any linked item, the player already has enough ingredients or the item
        /// itself cannot be added. A null part is refused; an empty link list allows it.
        /// </summary>
        bool CanBeAddedCraftingPart(CraftPartRef partRef)
        {
            if (partRef == null)
                return false;
            var ret = true;
            foreach (var storeItem in partRef.linkedStoreItems)
            {
                var item = storeItem.item;
                if (item is IAlwaysAddableRef)
                    return true;

                if (IsEnoughIngredientsForRecipe(storeItem.craftRecipe) || !CanAddItem(item.id))
                {
                    ret = false;
                }
            }            
            return ret;
        }

        /// <summary>
        /// Each ingredient's count must reach its amount; a recipe with no ingredients counts as
        /// satisfied.
        /// </summary>
        public bool IsEnoughIngredientsForRecipe(CraftRecipeRef recipe)
        {
            return recipe.ingredients.All(i => gameState.Inventory.GetCountableItemCount(i.craftPartId) >= i.amount);
        }

        /// <summary>
        /// Sums what the player holds of every ingredient, ignoring the required amounts.
        /// </summary>
        public long GetCountOfIngredients(CraftRecipeRef recipe)
        {
            var ingrCount = 0L;
            recipe.ingredients.ForEach(i => ingrCount += gameState.Inventory.GetCountableItemCount(i.craftPartId));
            return ingrCount;
        }


        /// <summary>
        /// Consumes each ingredient's full amount, but only for ingredients the player holds at
        /// least one of.
        /// </summary>
        public void ConsumeIngredientByRecipe(CraftRecipeRef recipe)
        {
            recipe.ingredients.ForEach(i =>
            {
                if (gameState.Inventory.GetCountableItemCount(i.craftPartId) > 0)
                    gameState.Inventory.ConsumeItem(i.craftPartId, i.amount);
            });
        }
        #endregion

        #region Mission result
        /// <summary>
        /// Drops happen only on a win. The mission's drop group is rolled; otherwise an empty list
        /// is returned.
        /// </summary>
        public List<StoreItemRef> GetDropForMission(bool win, string missionId)
        {
            if (win)
            {
                var mission = reference.Get<MissionRef>(missionId);
                if (mission != null)
                {
                    return GenerateDrop(mission.Get_dropGroup_id());
                }
            }
            return new List<StoreItemRef>();
        }

        /// <summary>
        /// A PVP win rolls the drop group assigned to the player's current base tier.
        /// </summary>
        public List<StoreItemRef> GetDropForDuel(bool win)
        {
            if (win)
            {
                float tier = InventoryUtils.GetBaseTier(reference, gameState.Inventory);
                return GenerateDrop(GetPVPDropGroup(tier));
            }
            return new List<StoreItemRef>();
        }

        /// <summary>
        /// Matches the tier by exact float equality; with no match the result stays the empty
        /// string.
        /// </summary>
        public string GetPVPDropGroup(float tier)
        {
            var drop = string.Empty;
            var items = reference.GetAll<PVPDropRef>();
            if (items != null)
            {
                var dropRef = items.Find(d => d.tier == tier);
                if (dropRef != null)
                    drop = dropRef.Get_dropGroup_id();
            }

            return drop;
        }

        public bool IsDropAvailable()
        {
            return true;
        }

        /// <summary>
        /// Collects enabled drops of the group, keeping entries whose item can be added. It buckets
        /// them by subgroup and picks at most one entry per subgroup by weight. For example,
        /// weights 5, 3, 2 and a roll of 6.5 leave 1.5 after the first entry and -1.5 after the
        /// second, so the second wins.
        /// </summary>
        public List<StoreItemRef> GenerateDrop(string dropGroup)
        {
            var dropItems = new List<StoreItemRef>();
            if (!IsDropAvailable())
                return dropItems;
            var dropGroups = new Dictionary<string, List<DropRef>>();
            List<DropRef> listDrops;
            foreach (var dropRef in reference.GetAll<DropRef>())
            {
                if (dropRef.Get_enabled() && dropRef.Get_dropGroup() == dropGroup)
                {
                    // An entry without a store item is kept as a weighted "nothing" slot: it can
                    // win the roll but adds no item.
                    if (dropRef.storeItem == null || _storeRules.CanBeAdded(dropRef.storeItem.item.id))
                    {
                        if (!dropGroups.TryGetValue(dropRef.Get_dropSubGroup(), out listDrops))
                        {
                            listDrops = new List<DropRef>();
                            dropGroups[dropRef.Get_dropSubGroup()] = listDrops;
                        }
                        listDrops.Add(dropRef);
                    }
                }                
            }

            foreach (var dropsGroup in dropGroups.Values)
            {
                // Sorts by descending priority; since the walk stops at the first entry that
                // brings the roll to zero or below, this order decides which entry a given roll
                // lands on.
                dropsGroup.Sort((first, second) => second.Get_priority().CompareTo(first.Get_priority()));

                var sumWeight = 0f;
                foreach (var dropRef in dropsGroup)
                {
                    sumWeight += dropRef.Get_weight();
                }

                float dropRand = 0f;
                int index = gameState.endlessModeCurrentRewardIndex;
                if (index >= 0)
                {
                    // The endless-mode index makes the roll deterministic. An index of 0 gives a
                    // roll of 0, which always selects the first entry after sorting.
                    dropRand = index / (float) EndlessModeRewardIndexDivider * sumWeight;
                }
                else
                {
                    dropRand = UnityEngine.Random.Range(0f, sumWeight);
                }
                    
                foreach (var dropRef in dropsGroup)
                {
                    dropRand -= dropRef.Get_weight();
                    if (dropRand <= 0f)
                    {
                        if (dropRef.storeItem != null)
                            dropItems.Add(dropRef.storeItem);
                        break;
                    }
                }
            }
            return dropItems;
        }
        #endregion

        #region Support Drones
        /// <summary>
        /// The reference for the owned drone, or null when the player has none.
        /// </summary>
        public SupportDroneRef GetCurrentSupportDroneRef()
        {
            var currentDrone = gameState.Inventory.GetSupportDrone();
            return gameState.Inventory.HasAnySupportDrone() ? reference.Find<SupportDroneRef>(currentDrone.Id) : null;
        }

        /// <summary>
        /// Filters owned drone weapons to those whose inventory index is in the equipped set.
        /// </summary>
        public List<SupportDroneWeaponData64> GetEquippedSupportDroneWeaponsData()
        {
            var equippedIndexes = gameState.Inventory.GetEquippedSupportDroneWeaponsIndexes();
            List<SupportDroneWeaponData64> equippedWeaponsData = new List<SupportDroneWeaponData64>();
            foreach (var data in gameState.Inventory.GetSupportDroneWeapons())
            {
                if (equippedIndexes.Contains(data.Inventory_index))
                    equippedWeaponsData.Add(data);
            }
            return equippedWeaponsData;
        }

        /// <summary>
        /// A slot is open when the slot entry for this weapon type has a number no greater than the
        /// current drone level's weapon_slots. With no drone or level there are 0 slots, so nothing
        /// fits.
        /// </summary>
        public bool IsDroneWeaponSlotAvailable(DroneWeaponType weaponType)
        {
            var dr = GetCurrentSupportDroneRef();
            var supportDroneLevelRef = GetCurrentUpgradableLevel<SupportDroneLevelRef>(dr, 0);
            var slotsAvailable = supportDroneLevelRef == null ? 0 : supportDroneLevelRef.weapon_slots;

            var weaponSlot = reference.GetAll<SupportDroneWeaponSlotRef>().Find(s => s.weapon_type == weaponType);
            return weaponSlot != null && weaponSlot.slot_number <= slotsAvailable;
        }

        /// <summary>
        /// Needs the inventory to allow the slot, an id stored at that slot, an open slot for its
        /// weapon type, and a drone level whose power is at least the weapon level's power.
        /// </summary>
        public bool CanSupportDroneWeaponBeEquipped(int inventoryIndex)
        {
            if (gameState.Inventory.CanSupportDroneWeaponBeEquipped(inventoryIndex))
            {
                var itemId = gameState.Inventory.GetSupportDroneWeaponId(inventoryIndex);
                if (!string.IsNullOrEmpty(itemId))
                {
                    var sDroneWeaponRef = reference.Find<SupportDroneWeaponRef>(itemId);
                    if (IsDroneWeaponSlotAvailable(sDroneWeaponRef.weapon_type))
                    {
                        var dr = GetCurrentSupportDroneRef();
                        var weaponLevelScrollRef = GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(sDroneWeaponRef, inventoryIndex);
                        var checkPower = GetCurrentUpgradableLevel<SupportDroneLevelRef>(dr, 0);
                        return (checkPower.power >= weaponLevelScrollRef.power);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Only one weapon per type can be equipped: an equipped weapon of the same type is
        /// unequipped before the new one is equipped.
        /// </summary>
        public void EquipSupportDroneWeapon(int inventoryIndex)
        {
            if (CanSupportDroneWeaponBeEquipped(inventoryIndex))
            {
                var itemId = gameState.Inventory.GetSupportDroneWeaponId(inventoryIndex);                
                if (string.IsNullOrEmpty(itemId))
                    return;
                var sDroneWeaponRef = reference.Find<SupportDroneWeaponRef>(itemId);
                var weaponType = sDroneWeaponRef.weapon_type;
                var droneWeaponData = GetEquippedSupportDroneWeaponDataByType(weaponType);
                if (droneWeaponData != null)
                    gameState.Inventory.UnequipSupportDroneWeapon(droneWeaponData.Inventory_index);
                gameState.Inventory.EquipSupportDroneWeapon(inventoryIndex);
                _callbackReceiver.OnEquipItem(itemId);
            }
        }

        /// <summary>
        /// Returns the first equipped weapon stack of the given type, or null.
        /// </summary>
        public SupportDroneWeaponData64 GetEquippedSupportDroneWeaponDataByType(DroneWeaponType weaponType)
        {
            foreach (var weaponData in GetEquippedSupportDroneWeaponsData())
            {
                var weaponRef = reference.Get<SupportDroneWeaponRef>(weaponData.Id);
                if (weaponRef.weapon_type == weaponType)
                {
                    return weaponData;
                }
            }
            return null;
        }
        /// <summary>
        /// Same search as above, returning the reference instead of the inventory data.
        /// </summary>
        public SupportDroneWeaponRef GetEquippedSupportDroneWeaponByType(DroneWeaponType weaponType)
        {
            foreach (var weaponData in GetEquippedSupportDroneWeaponsData())
            {
                var weaponRef = reference.Get<SupportDroneWeaponRef>(weaponData.Id);
                if (weaponRef.weapon_type == weaponType)
                {
                    return weaponRef;
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the owned drone, then reports both the drone change and the drone power change.
        /// </summary>
        public void AddBoughtSupportDrone(StoreItemRef storeItem, bool withAnalytic)
        {
            var id = storeItem.item.id;
            gameState.Inventory.SetSupportDrone( id );
            _callbackReceiver.OnSetSupportDrone(id);
            _callbackReceiver.OnDronePowerChanged();
        }

        /// <summary>
        /// Adds one drone weapon and reports it. With analytics on, the drone-weapon analytics
        /// event is sent with the given source.
        /// </summary>
        public void AddBoughtSupportDroneWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            var id = storeItem.item.id;
            
            gameState.Inventory.AddSupportDroneWeapon( id );
            _callbackReceiver.OnAddSupportDroneWeapon(id);
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_DRONE_WEAPON_SOURCE(storeItem, eventSource, sourceOverride);
        }
        #endregion

        #region Upgradable items
        /// <summary>
        /// Drone weapons read XP from their inventory slot; the drone has a single XP value. Items
        /// not owned at that index, and other types, give 0.
        /// </summary>
        public long GetUpgradableLevelItemXP(EntityRef item, int inventoryIndex = 0)
        {
            if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
                return 0;

            if (item is SupportDroneWeaponRef)
            {
                return gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
            }

            if (item is SupportDroneRef)
            {
                return gameState.Inventory.GetSupportDroneXp();
            }
            return 0;
        }

        /// <summary>
        /// Stack size of a drone weapon at that slot; an owned drone counts as 1.
        /// </summary>
        public long GetUpgradableLevelItemCount(EntityRef item, int inventoryIndex)
        {
            if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
                return 0;

            if (item is SupportDroneWeaponRef)
            {
                return gameState.Inventory.GetSupportDroneWeaponCount(inventoryIndex);
            }

            if (item is SupportDroneRef)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Current level entry for the item's stored XP.
        /// </summary>
        public T GetCurrentUpgradableLevel<T>(EntityRef item, int inventoryIndex = 0)
            where T : EntityRef, IUpgradableLevelRef
        {
            return GetUpgradableLevelForXP<T>(item, GetUpgradableLevelItemXP(item, inventoryIndex));
        }

        /// <summary>
        /// Returns the item's level entry with the largest xp_req not above the given XP. With
        /// requirements 0, 100 and 250 and XP 180, the 100 entry is returned. Null when no entry
        /// qualifies; long.MaxValue yields the top level.
        /// </summary>
        public T GetUpgradableLevelForXP<T>(EntityRef item, long xp)
            where T : EntityRef, IUpgradableLevelRef
        {
            T itemLevel = null;
            foreach (var upgradableLevel in reference.GetAll<T>())
            {
                if (upgradableLevel.item_id != item.id)
                    continue;
                if (upgradableLevel.xp_req <= xp && (itemLevel == null || upgradableLevel.xp_req > itemLevel.xp_req))
                    itemLevel = upgradableLevel;
            }
            return itemLevel;
        }

        /// <summary>
        /// Returns the entry with the smallest xp_req strictly above the current one for the same
        /// item; null at the top level.
        /// </summary>
        public T GetUpgradableLevelNext<T>(T currentLevel)
            where T : EntityRef, IUpgradableLevelRef
        {
            T nextLevel = null;
            foreach (var level in reference.GetAll<T>())
            {
                if (level.item_id != currentLevel.item_id)
                    continue;
                if (level.xp_req > currentLevel.xp_req && (nextLevel == null || level.xp_req < nextLevel.xp_req))
                    nextLevel = level;
            }
            return nextLevel;            
        }

        /// <summary>
        /// Maximum XP is the requirement of the top level, found by asking for the level at
        /// long.MaxValue; other types give 0.
        /// </summary>
        public long GetUpgradableLevelItemMaxXp(EntityRef item)
        {
            if (item is SupportDroneWeaponRef)
            {
                return GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, long.MaxValue).xp_req;
            }
               
            if (item is SupportDroneRef)
            {
                return GetUpgradableLevelForXP<SupportDroneLevelRef>(item, long.MaxValue).xp_req;
            }
            return 0;
        }

        #region Fuse item
        /// <summary>
        /// What a fused item contributes: a craft part uses its own values, and a drone weapon uses
        /// its current level entry at that slot. Others give null.
        /// </summary>
        public IFusedItemRef GetFusedItem(EntityRef item, int inventoryIndex)
        {
            if (item is CraftPartRef)
            {
                return (item as CraftPartRef);
            }

            if (item is SupportDroneWeaponRef)
            {
                return GetCurrentUpgradableLevel<SupportDroneWeaponLevelRef>(item, inventoryIndex);
            }
            return null;
        }

        /// <summary>
        /// XP one unit of fusedItem gives to item; the value differs for a drone target and a
        /// drone-weapon target. Other combinations give 0.
        /// </summary>
        public long GetItemFuseXp(EntityRef item, EntityRef fusedItem, int fusedItemInventoryIndex)
        {
            var fusedItemRef = GetFusedItem(fusedItem, fusedItemInventoryIndex);
            if (fusedItemRef != null)
            {
                if (item is SupportDroneRef)
                {
                    return fusedItemRef.fusion_value_for_drone;
                }

                if (item is SupportDroneWeaponRef)
                {
                    return fusedItemRef.fusion_value_for_drone_weapon;
                }
            }
            return 0;
        }

        /// <summary>
        /// Craft parts can be fused up to the full count held. A drone-weapon stack loses one unit
        /// when it is equipped, or, when not equipped, when it is the same stack as the target. For
        /// example, a stack of 3 gives 2 in either case; the result never goes below 0.
        /// </summary>
        public long GetItemFuseCountMax(int itemInventoryIndex, EntityRef fuseItem, int fuseItemInventoryIndex)
        {
            if (fuseItem is CraftPartRef)
            {
                return gameState.Inventory.GetCountableItemCount(fuseItem.id);
            }

            if (fuseItem is SupportDroneWeaponRef)
            {
                long weaponCount = gameState.Inventory.GetSupportDroneWeaponCount(fuseItemInventoryIndex);               
                long equipedEqualDroneWeaponFuse = gameState.Inventory.IsSupportDroneWeaponEquipped(fuseItemInventoryIndex) ? 1 : 0;
                int itemIndexEqualDroneWeaponFuse = equipedEqualDroneWeaponFuse == 0 && itemInventoryIndex == fuseItemInventoryIndex ? 1 : 0;
                return Math.Max(0, weaponCount - equipedEqualDroneWeaponFuse - itemIndexEqualDroneWeaponFuse);
            }
            return 0;
        }

        /// <summary>
        /// Removes the fused units: craft parts by count, drone weapons from their inventory slot.
        /// </summary>
        public void FuseItem(FuseItemData fuseItem)
        {
            var itemFuse = reference.Get<EntityRef>(fuseItem.id);
            if (itemFuse is CraftPartRef)
            {
                gameState.Inventory.ConsumeItem(itemFuse.id, fuseItem.count);
                return;
            }

            if (itemFuse is SupportDroneWeaponRef)
            {
                gameState.Inventory.RemoveSupportDroneWeapon(fuseItem.inventoryIndex, fuseItem.count);
                return;
            }
        }

        /// <summary>
        /// Limit on how many distinct items can be selected for fusing: 4 for a drone, 8 for a
        /// drone weapon, 0 otherwise.
        /// </summary>
        public int GetMaxCountOfItemTypesForFuse(EntityRef item)
        {
            var maxCount = 0;
            if (item is SupportDroneRef)
            {
                maxCount = 4;
            }

            if (item is SupportDroneWeaponRef)
            {
                maxCount = 8;
            }
            return maxCount;
        }

        /// <summary>
        /// True when the current selection already reaches the item's max XP and adding the next
        /// item would go past it. With max 1000, current 700 and 300 selected, adding 50 returns
        /// true; with 200 selected it returns false.
        /// </summary>
        public bool WillNextItemOverpowerFuseItem(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, FuseItemData nextItem)
        { 
            long itemLevelXp = GetUpgradableLevelItemXP(item, inventoryIndex);
            long currentItemMaxXp = GetUpgradableLevelItemMaxXp(item);

            if (itemLevelXp < currentItemMaxXp)
            {
                // Below the cap with nothing selected, no item can overpower yet.
                if (fuseItems.Count == 0)
                {
                    return false;
                }
            }
            var fuseItemsXp = GetItemsFuseXp(item, fuseItems);
            var fuseEntityRef = reference.Get<EntityRef>(nextItem.id);
            var nextItemXp = GetItemFuseXp(item, fuseEntityRef, nextItem.inventoryIndex);

            return ((itemLevelXp + fuseItemsXp) >= currentItemMaxXp && (itemLevelXp + fuseItemsXp + nextItemXp) > currentItemMaxXp);
        }

        /// <summary>
        /// Drones have no extra limit. A drone weapon may not reach a level whose power exceeds the
        /// current drone level's power, evaluated at the XP it would have after fusing.
        /// </summary>
        public bool CanFuseItemsByRestriction(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems)
        {
            if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
                return false;

            if (item is SupportDroneRef)
            {
                return true;
            }

            if (item is SupportDroneWeaponRef)
            {
                long itemLevelXp = gameState.Inventory.GetSupportDroneWeaponXp(inventoryIndex);
                long fuseItemsXp = GetItemsFuseXp(item, fuseItems);                
                var nextLevelRef = GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, itemLevelXp + fuseItemsXp);
                var currentDroneRef = GetCurrentSupportDroneRef();
                var levelRef = GetCurrentUpgradableLevel<SupportDroneLevelRef>(currentDroneRef, 0);
                return (levelRef.power >= nextLevelRef.power);
            }
            return false;
        }

        /// <summary>
        /// Requires the target owned, a non-empty selection where each count is at least 1 and no
        /// more than GetItemFuseCountMax, the power restriction met, and enough third or hard
        /// currency for the fuse price.
        /// </summary>
        public bool CanFuseItems(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, bool hc)
        {
            if (!gameState.Inventory.HasItem(item.id, inventoryIndex))
                return false;
            
            if (fuseItems.Count == 0)
                return false;
            foreach (var fuseItem in fuseItems)
            {
                if (fuseItem.count == 0)
                {
                    return false;
                }

                var ent = reference.Get<EntityRef>(fuseItem.id);
                if (fuseItem.count > GetItemFuseCountMax(inventoryIndex, ent, fuseItem.inventoryIndex))
                {
                    return false;
                }
            }

            if (!CanFuseItemsByRestriction(item, inventoryIndex, fuseItems))
            {
                return false;
            }
            var ret = GetItemsFusePriceForLevelUp(item, inventoryIndex, fuseItems, hc);
            return HasEnoughCurrency(hc ? CountableItemType.hc : CountableItemType.tc, ret);
        }

        public long GetItemsFuseXp(EntityRef itemForFuse, List<FuseItemData> fuseItems)
        {
            long ret = 0L;
            foreach (var fuseItem in fuseItems)
            {
                var fuseEntRef = reference.Get<EntityRef>(fuseItem.id);
                ret += GetItemFuseXp(itemForFuse, fuseEntRef, fuseItem.inventoryIndex) * fuseItem.count;
            }

            return ret;
        }

        /// <summary>
        /// Price in third currency is coeffA × current level × tier × number of selection entries,
        /// plus fused XP × coeffB, rounded up; the HC price converts that total. For example, A=2,
        /// level 3, tier 1.5, two entries gives 18; 100 XP at B=0.1 adds 10, for 28. The level is
        /// taken before the fuse.
        /// </summary>
        public long GetItemsFusePriceForLevelUp(EntityRef item, int inventoryIndex, List<FuseItemData> fuseItems, bool hc)
        {
            long levelXp = GetUpgradableLevelItemXP(item, inventoryIndex);
            long fuseXp = GetItemsFuseXp(item, fuseItems);

            int curLevel = 1;

            float tierForFormule = 1.0f;
            float tierConversion = 1.0f;
            
            if (item is SupportDroneRef)
            {
                var dRef = GetUpgradableLevelForXP<SupportDroneLevelRef>(item, levelXp);
                tierForFormule = dRef.tier_for_formula;
                tierConversion = dRef.tier_for_fuse_conversion_formula;
                curLevel = dRef.level;
            }
            else if (item is SupportDroneWeaponRef)
            {
                var dRef = GetUpgradableLevelForXP<SupportDroneWeaponLevelRef>(item, levelXp);
                tierForFormule = (item as SupportDroneWeaponRef).tier_for_formula;
                tierConversion = (item as SupportDroneWeaponRef).tier_for_fuse_conversion_formula;
                curLevel = dRef.level;
            }

            var coeffs = GetCoeffsByTier(tierForFormule);
            var coeffsConversion = GetCoeffsByTier(tierConversion);
            
            var coeffA = coeffs.Get_coeffA();
            var coeffB = coeffs.Get_coeffB();
            float levelPrice = coeffA * curLevel * tierForFormule * fuseItems.Count;
            float xpPrice = fuseXp * coeffB;
            long totalPrice = (long)Math.Ceiling(levelPrice + xpPrice);
            long totalPriceHC = GetConvertedHCPrice(CountableItemType.tc, coeffsConversion, totalPrice);
            return hc ? totalPriceHC : totalPrice;
        }

        /// <summary>
        /// Keeps coefficient rows whose tier_for_formula is at most the given tier and takes the
        /// last in GetAllSorted order. With no such row, LINQ's Last throws
        /// InvalidOperationException.
        /// </summary>
        public TierCoefficientsRef GetCoeffsByTier(float tier_for_formula)
        {
            var coeffsList = TierCoefficientsRef.GetAllSorted().FindAll(f => f.tier_for_formula <= tier_for_formula);
            return coeffsList.Last<TierCoefficientsRef>();
        }

        /// <summary>
        /// New XP is the current XP plus the fused XP, capped at the item's max. The fuse items are
        /// consumed first, then the XP is written. A drone returns -1 after reporting a power
        /// change; a drone weapon returns whatever the inventory's XP setter returns.
        /// </summary>
        public int FuseToItem(string itemId, int inventoryIndex, List<FuseItemData> fuseItems)
        { 
            var itemForFuse = reference.Get<EntityRef>(itemId);
            long levelXp = GetUpgradableLevelItemXP(itemForFuse, inventoryIndex);
            long fuseXp = GetItemsFuseXp(itemForFuse, fuseItems);
            long newXpValue = Math.Min(levelXp + fuseXp, GetUpgradableLevelItemMaxXp(itemForFuse));
            
            foreach (var fuseItem in fuseItems)
            {
                FuseItem(fuseItem);
            }

            if (itemForFuse is SupportDroneRef)
            {
                gameState.Inventory.SetSupportDroneXp(newXpValue);
                _callbackReceiver.OnDronePowerChanged();
                return -1;
            }

            if (itemForFuse is SupportDroneWeaponRef)
            {
                return gameState.Inventory.SetSupportDroneWeaponXp(inventoryIndex, newXpValue);
            }
            return -1;
        }
        #endregion

        #endregion

        #region Boosters

        /// <summary>
        /// Moves every completed repeatable mission of the set back by the longest reset timer in
        /// the set, so all their timers have expired. For example, timers of 3600 and 7200 seconds
        /// shift each completion 7200 seconds earlier.
        /// </summary>
        public void UnlockRepeatableMissionsSet(string id)
        {
            var missionsSet = reference.Get<MissionsSetRef>(id);
            var timeToUnlockOffset = new TimeSpan(0, 0, missionsSet.missions.Select(m => m.reset_timer).Max());
            foreach (var completedMission in gameState.PlayerData.CompletedMissions_02)
            {
                if (completedMission as CompletedRepeatableMissionData != null && missionsSet.missions.Exists(m => m.id == completedMission.Id))
                {
                    (completedMission as CompletedRepeatableMissionData).CompletionTime -= timeToUnlockOffset;
                }
            }
        }
        #endregion

        #region MissionSets

        /// <summary>
        /// Uses the player's own completion records.
        /// </summary>
        public bool IsMissionCurrentMissionInSet(string id)
        {
            return IsMissionCurrentMissionInSet(id, gameState.PlayerData.CompletedMissions_02);
        }

        /// <summary>
        /// The current mission of a set is its first uncompleted mission in set order. When all are
        /// completed, it is the repeatable mission with the earliest completion time;
        /// non-repeatable completed missions are skipped. Missions without a set are never current,
        /// and the result compares references.
        /// </summary>
        public bool IsMissionCurrentMissionInSet(string id, ICollection<CompletedMissionData> completedMissions)
        {
            var mission = reference.Get<MissionRef>(id);
            if (mission.missions_set_ref == null)
                return false;
            MissionRef currentMission = null;
            DateTime lastCompletionTime = DateTime.MaxValue;
            foreach (var missionInSet in mission.missions_set_ref.missions)
            {
                var missionData = completedMissions.FirstOrDefault(m => m.Id == missionInSet.id);
                if (missionData == null) // Mission hasn't been completed yet
                {
                    currentMission = missionInSet;
                    break;
                }
                // Mission is repeatable and has CompletionTime
                if (missionData as CompletedRepeatableMissionData != null)
                {
                    var completionTime = (missionData as CompletedRepeatableMissionData).CompletionTime;
                    if (completionTime < lastCompletionTime)
                    {
                        currentMission = missionInSet;
                        lastCompletionTime = completionTime;
                    }
                }
            }
            return currentMission == mission;
        }
        #endregion

        #region WeaponUpgrades
        /// <summary>
        /// Counts as purchased when installed, or when the installed upgrade for the same parameter
        /// has a longer parent chain, meaning a later tier already replaced it.
        /// </summary>
        public bool IsUpgradePurchaised(string item_id, string upgrade_id)
        {
            if (gameState.Inventory.HasUpgrade(item_id, upgrade_id))
                return true;
            var upgrade = reference.Get<UpgradeRef>(upgrade_id);
            var currentUpgrade = RefUtils.GetUpgradeByType(reference, upgrade.parameter_id, gameState.Inventory.GetUpgrades(item_id));
            if (currentUpgrade != null && upgrade.parent_levels_count < currentUpgrade.parent_levels_count)
                return true;

            return false;
        }

        /// <summary>
        /// Locked when any parent upgrade is not installed on the item. Level 0 is never
        /// count-locked. A higher level needs the total upgrade levels from GetUpgradesNumber to
        /// reach UpgradeCounts[level - 1]; level 2, for example, reads UpgradeCounts[1].
        /// </summary>
        public bool IsUpgradeLocked(string item_id, string upgrade_id)
        {
            var upgradesDictionary = gameState.Inventory.GetUpgrades(item_id);
            var upgradeRef = reference.Get<UpgradeRef>(upgrade_id);

            //looking up for a parent in the tree
            foreach (var parent in upgradeRef.Parents)
            {
                var parentRef = (UpgradeRef)parent;
                if (!upgradesDictionary.ContainsValue(parentRef.id))
                    return true;
            }

            int level = upgradeRef.level;
            if (level == 0) return false;

            var upgradesReq = upgradeRef.GetUpgradeRequirements();

            //calculating total number of I_Upgradable items upgraded on the player
            int totalUpgradesDone = GetUpgradesNumber(item_id);
            return totalUpgradesDone < upgradesReq.UpgradeCounts[level - 1];
        }

        /// <summary>
        /// Available means not yet purchased and not locked.
        /// </summary>
        public bool IsUpgradeAvailable(string item_id, string upgrade_id)
        {
            return !IsUpgradePurchaised(item_id, upgrade_id) && !IsUpgradeLocked(item_id, upgrade_id);
        }

#endregion

        #region Mission result

        //Finish game for player
        public void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            // Finishes the active mission, then clears it; the inner overload needs the id while
            // it runs.
            FinishMission(win, offerVideoAvailable, completeTime, gameState.ActiveMissionID, rewardId, droppedStoreItems);
            gameState.ActiveMissionID = null;
        }

        /// <summary>
        /// On a win, replaces any earlier completion record with a fresh one, which carries a
        /// completion time only for repeatable missions. It then checks mission-triggered offers
        /// and VIP events. Walled-garden bots also count as PVP results and event progress. The
        /// mission reward, the drops and an optional ad-offer cooldown follow.
        /// </summary>
        void FinishMission(bool win, bool offerVideoAvailable, DateTime completeTime, string missionId, string rewardId, List<StoreItemRef> droppedStoreItems)
        {
            var mission = reference.Get<MissionRef>(missionId);

            if (win)
            {
                int id = gameState.PlayerData.CompletedMissions_02.FindIndex(m => m.Id == mission.id);
                CompletedMissionData completedMission;
                if (mission.reset_timer > 0)
                {
                    completedMission = new CompletedRepeatableMissionData(mission.id, completeTime);
                }
                else
                {
                    completedMission = new CompletedMissionData(mission.id);
                }

                // Removing and re-adding moves the record to the end of the list and restarts any
                // repeat timer from completeTime.
                if (id >= 0)
                    gameState.PlayerData.CompletedMissions_02.RemoveAt(id);
                gameState.PlayerData.CompletedMissions_02.Add(completedMission);
                // The support drone mission's first win gives its rewards, as the 3.0.0 conversion gives
                // them to a save that has it done.
                if (id < 0 && mission.id == RefUtils.GetString(reference, Consts.CONVERSION_SUPPORT_DRONE_MISSION))
                    new GameVersionConverter_3_0_0().Convert(gameState, reference);

                CheckForNewLimitedTimeOffersForMission(mission, completeTime);
                PlayRulesVIPEvent.CheckForVIPEventsForMission(this, mission, completeTime);
            }

            if (mission is PVPWalledGardenBotRef)
            {
                RegisterPVPResult(win);
                GiveEventRewards(win, completeTime);
            }

            if (!string.IsNullOrEmpty(rewardId))
            {
                var reward = reference.Find<RewardRef>(rewardId);
                if (reward != null)
                    GiveReward(reward, completeTime, EventSource.Game);
            }

            //storing drop
            foreach (var droppedStoreItem in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(droppedStoreItem, false, true, EventSource.Game);
            }

            if (offerVideoAvailable)
            {
                var cvaOffer = GetCVAOffer(win);
                if (cvaOffer != null)
                    AddWatchdogItem(cvaOffer.id, completeTime.AddHours(cvaOffer.periodInHours));
            }
        }

        /// <summary>
        /// Runs only while a PVP event is current. AP is computed from the streak before the streak
        /// is updated, so the first win in a row uses ap_win[0]. Rewards are those whose score lies
        /// in (old AP, new AP]. AP is added after the lookup.
        /// </summary>
        void GiveEventRewards(bool win, DateTime completeTime)
        {
            var giveAp = 0;
            var allRewards = new List<PVPEventRewardRef>();

            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName))
            {
                // add points and receive rewards
                giveAp = GetAPEventReward(win);

                allRewards.AddRange(GetCurrentEventScoreReward(gameState.AP, gameState.AP + giveAp));

                if (win)
                    gameState.consecutiveWins++;
                else
                    gameState.consecutiveWins = 0;

                gameState.AP += giveAp;
            }

            foreach (var reward in allRewards)
            {
                GiveReward(reward, completeTime, EventSource.PVP);
            }

        }

        /// <summary>
        /// Zero changes and players outside a bracket event are ignored. Rewards are those crossed
        /// between the old and new point totals, and the total is updated after the rewards are
        /// given.
        /// </summary>
        public void GiveBracketEventRewards(int vpDiff, DateTime completeTime)
        {
            if (vpDiff == 0)
                return;
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventName))
            {
                var allRewards = GetCurrentBracketEventScoreReward(gameState.bracketEventPoints, gameState.bracketEventPoints + vpDiff);
                
                foreach (var reward in allRewards)
                {
                    GiveReward(reward, completeTime, EventSource.Bracket);
                }
                gameState.bracketEventPoints += vpDiff;
            }
        }

        /// <summary>
        /// Win AP comes from ap_win indexed by the win streak, capped at the last entry: with [10,
        /// 15, 20] and a streak of 5 it gives 20. Losses give ap_lose, and there is no event, so 0.
        /// </summary>
        int GetAPEventReward(bool win)
        {
            int giveAp = 0;
            if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName))
            {
                var cEvent = reference.Get<PVPEventRef>(gameState.PlayerData.CurrentEventName);
                if (win)
                {
                    if (gameState.consecutiveWins < cEvent.ap_win.Count)
                        giveAp = cEvent.ap_win[gameState.consecutiveWins];
                    else
                        giveAp = cEvent.ap_win[cEvent.ap_win.Count - 1];
                }
                else
                {
                    giveAp = cEvent.ap_lose;
                }
            }
            return giveAp;
        }

        /// <summary>
        /// Looks up the win or lose reward id of the mission; null when the reference has no such
        /// reward.
        /// </summary>
        public RewardRef GetRewardsForMission(MissionRef mission,  bool win)
        {
            return reference.Find<RewardRef>(win ? mission.reward_id_win : mission.reward_id_lose);
        }

        #endregion

        #region Duel result

        /// <summary>
        /// Needs ActiveDuelData already stored through StoreDuelData. All-in duels spend the
        /// maximum energy, normal ones spend one, and neither costs energy while PVP is free in the
        /// tutorial. Attacking removes the player's shields.
        /// </summary>
        public void StartDuel(string mailID, bool allIn, DateTime startTime)
        {
            gameState.ActiveDuelData.revengeMailId = mailID;
            gameState.consecutivePvpFinds = 0;
            gameState.IsDuelAllIn = allIn;

            if (!gameState.TutorialData.PVPIsFree()) {
                if (allIn) {
                    ConsumeAllEnergy(startTime);
                } else {
                    ConsumeOneEnergy(startTime);
                }
            }

            RemoveAllShields(startTime);
            
            if (AAds_Wrapper.Instance != null)
            {
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAPVPOffer(true));
                AAds_Wrapper.Instance.PreloadCurrentMissionCVAs(GetCVAPVPOffer(false));
            }
        }

        void ConsumeOneEnergy(DateTime consumeTime) { ConsumeEnergy(1, consumeTime); }

        void ConsumeAllEnergy(DateTime consumeTime) { ConsumeEnergy(GetMaxEnergy(), consumeTime); }

        /// <summary>
        /// When energy is full, the restore clock starts at this spend, so regeneration in
        /// GetEnergyParamsByTime counts from the first bar used.
        /// </summary>
        void ConsumeEnergy(int count, DateTime consumeTime)
        {
            int maxEnergy = GetMaxEnergy();
            if (gameState.PlayerData.EnergyBars == maxEnergy) {
                gameState.PlayerData.LastEnergyWaistOrRestore = consumeTime;
            }
            gameState.PlayerData.EnergyBars -= count;
        }
        

        /// <summary>
        /// Win victory points, multiplied for all-in duels and truncated.
        /// </summary>
        public int GetDuelVictoryPointsCount()
        {
            float allInMultiplier = gameState.IsDuelAllIn ? RefUtils.GetFloat(reference, "all_in_pvp_reward_multiplier") : 1.0f;
            return (int)(RefUtils.GetInt(reference, "vp_win") * allInMultiplier);
        }

        /// <summary>
        /// Tracks the streak and loss count so that at most one of them is non-zero. For example L,
        /// L gives loseCount 2; W then clears loseCount with streak 0; a second W makes the streak
        /// 1. Drops, victory points, event and bracket rewards, the win/loss count, experience and
        /// stolen third currency follow, then the ad-offer cooldown, and the duel is cleared.
        /// </summary>
        public void FinishDuel(RewardData reward, bool offerVideoAvailable, DateTime now, List<StoreItemRef> droppedStoreItems)
        {
            if (reward.Win)
            {
                if (!string.IsNullOrEmpty(gameState.ActiveDuelData.revengeMailId))
                    gameState.RevengedMails.Add(new RevengedMailData() { Id = gameState.ActiveDuelData.revengeMailId });
                if (gameState.loseCount == 0)
                    gameState.consecutiveWinsRegularPVP++;
                gameState.loseCount = 0;
            }
            else
            {
                if (gameState.consecutiveWinsRegularPVP == 0)
                    gameState.loseCount++;
                gameState.consecutiveWinsRegularPVP = 0;
            }

            //storing drop
            foreach (var droppedStoreItem in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(droppedStoreItem, false, true, EventSource.Game);
            }

            AddPVPWinPoints(reward.VictoryPoints);
            
            GiveEventRewards(reward.Win, now);
            GiveBracketEventRewards(reward.VictoryPoints, now);

            RegisterPVPResult(reward.Win);
            AddExperience(reward.Experience, now);

            AddCurrency(reward.ThirdCurrencyVault, CountableItemType.tc, EventSource.StealVault, true);
            AddCurrency(reward.ThirdCurrencySupply, CountableItemType.tc, EventSource.StealSupply, true);

            if (offerVideoAvailable)
            {
                var cvaOffer = GetCVAPVPOffer(reward.Win);
                if (cvaOffer != null)
                {
                     // Energy offers of the FullLost kind get no cooldown of their own. Instead
                     // the full-energy view flag is set and every EveryTime energy offer starts
                     // its cooldown; any other offer gets its own cooldown.
                     if ((cvaOffer as CVAEnergyRewardRef == null) || ((cvaOffer as CVAEnergyRewardRef != null) && ((cvaOffer as CVAEnergyRewardRef).energyEventType != CVAEnergyEventType.FullLost)))
                        AddWatchdogItem(cvaOffer.id, now.AddHours(cvaOffer.periodInHours));
                     else
                     {
                        gameState.isFullEngergyCVAViewed = true;
                        var energyOffers = GetAvailableEnergyOffers(CVAEnergyEventType.EveryTime);
                        energyOffers.ForEach(of => AddWatchdogItem(of.id, now.AddHours(of.periodInHours)));
                     }
                }
            }
            gameState.ActiveDuelData = null;
            gameState.PvPBot = string.Empty;
        }

        /// <summary>
        /// Rewards of the current PVP event whose score threshold lies in (scorePrev,
        /// scoreCurrent].
        /// </summary>
        public List<PVPEventRewardRef> GetCurrentEventScoreReward(long scorePrev, long scoreCurrent)
        {
            return GetEventRewardsForParticipating(gameState.PlayerData.CurrentEventName, false, scorePrev, scoreCurrent);
        }

        /// <summary>
        /// Only when the new score is positive and a bracket is assigned; otherwise empty.
        /// </summary>
        public List<PVPEventRewardRef> GetCurrentBracketEventScoreReward(long scorePrev, long scoreCurrent)
        {
            if (scoreCurrent > 0 && !string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventBracketRefId))
                return GetBracketEventRewardsForParticipating(gameState.PlayerData.CurrentBracketEventBracketRefId, scorePrev, scoreCurrent);
            return new List<PVPEventRewardRef>();
        }

        /// <summary>
        /// Increments the lifetime win or loss counter.
        /// </summary>
        public void RegisterPVPResult(bool win)
        {
            if (win)
            {
                gameState.PlayerData.Wins++;
            }
            else
            {
                gameState.PlayerData.Loses++;
            }
        }

        #endregion

        #region Bying an item
        /// <summary>
        /// Creates armor data carrying only the id.
        /// </summary>
        ArmorData CreateArmorData(string id)
        {
            var newArmor = new ArmorData();
            var armorRef = reference.Find<ArmorRef>(id);

            newArmor.Id = id;
            return newArmor;
        }

        /// <summary>
        /// Goes through StoreRules so the early unlock gets the generic grant path with Store
        /// analytics.
        /// </summary>
        public void BuyEarlyUnlock(StoreItemRef storeItem) { _storeRules.AddStoreItemGeneric(storeItem, false, true, EventSource.Store); }

        /// <summary>
        /// The analytics source is always Store here, whatever path granted the item.
        /// </summary>
        public void AddBoughtEarlyUnlock(StoreItemRef storeItem, bool withAnalytic, string sourceOverride)
        {
            gameState.Inventory.AddEarlyUnlockItem(storeItem.item.id);

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, EventSource.Store, sourceOverride);
        }

        public void AddBoughtArmor(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            gameState.Inventory.AddArmor(CreateArmorData(storeItem.item.id));

            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride);
        }

        public void AddBoughtWeapon(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            var id = storeItem.item.id;
            gameState.Inventory.AddWeapon(id);
            _callbackReceiver.OnAddWeapon(id);
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride);
        }

        public void AddBoughtBaseUnitSet(StoreItemRef storeItem) { AddBoughtBaseUnitSet(storeItem, true); }

        /// <summary>
        /// Analytics for unit sets always report the Game source.
        /// </summary>
        public void AddBoughtBaseUnitSet(StoreItemRef storeItem, bool withAnalytic)
        {
            gameState.Inventory.AddBaseUnitSet(storeItem.item.id);
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, EventSource.Game);
        }

        /// <summary>
        /// Adds the store item's amount of the countable, reports it, and sends analytics with the
        /// given source when requested.
        /// </summary>
        public void AddBoughtCountable(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            var id = storeItem.item.id;
            AddCountable(id, storeItem.Get_amount());
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride);
        }

        public void AddCountable(string itemId, long amount)
        {
            gameState.Inventory.AddCountableItem(itemId, amount);
            _callbackReceiver.OnAddCountable(itemId);
        }

        /// <summary>
        /// Weapon upgrades notify only when the upgraded weapon is equipped and its new power
        /// exceeds oldPower. Base upgrades notify whenever base power changed, along with the
        /// current base type.
        /// </summary>
        public void OnAddIPowerItem(long oldPower, IPowerRef item, EntityRef upgradableItem)
        {
            if (item is WeaponUpgradeRef)
            {
                var weaponUpgrade = item as WeaponUpgradeRef;
                if (IsWeaponEquipped(upgradableItem.id))
                {
                    var weapon = upgradableItem as PlayerWeaponRef;
                    long newPower = InventoryUtils.GetPower(reference, weapon, gameState.Inventory);
                    if (newPower > oldPower)
                        _callbackReceiver.OnAttackPowerChanged(newPower);
                }
            }
            else if (item is BaseUpgradeRef)
            {
                long newPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                RoomWaveSet.RoomSetType baseType = InventoryUtils.GetBaseType(reference, gameState.Inventory);
                if (newPower != oldPower) _callbackReceiver.OnBasePowerChanged(newPower, baseType);
            }
        }

        #region Upgrades
        /// <summary>
        /// Applied at once when the item has no timer or is paid in hard currency.
        /// </summary>
        public bool CanUpgradeInstantAdded(StoreItemRef sItem, CountableItemType currency) { return sItem.Get_timer() <= 0 || currency == CountableItemType.hc; }

        /// <summary>
        /// Prefers a store item that sells this exact upgrade, and otherwise uses the weapon's
        /// per-level upgrade store item.
        /// </summary>
        public StoreItemRef GetStoreItemForWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade)
        {
            StoreItemRef storeItem = GetStoreItemOf(upgrade.id);
            if (storeItem == null)
                storeItem = weapon.upgradeStoreItemsByLevel[upgrade.level];
            return storeItem;
        }

        /// <summary>
        /// Does nothing when the upgrade is already owned. Any running timer for it is dropped,
        /// then the upgrade is either applied now with a power notification or started as a timer
        /// of the store item's length under the "weapon;upgrade" key.
        /// </summary>
        public void BuyWeaponUpgrade(PlayerWeaponRef weapon, WeaponUpgradeRef upgrade, StoreItemRef item, DateTime currentTime, bool instant)
        {
            if (IsUpgradePurchaised(weapon.id, upgrade.id))
                return;

            //remove watchdog item
            var id = GetWatchdogItemIdForWeaponUpgrade(weapon, upgrade);
            var watchdogItem = GetWatchdogItem(id);
            if (watchdogItem != null)
                gameState.WatchdogItems.Remove(watchdogItem);

            //create instant
            if (instant)
            {
                // Power is sampled before applying so OnAddIPowerItem can compare.
                long oldPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
                AddBoughtWeaponUpgrade(weapon.id, upgrade);
                OnAddIPowerItem(oldPower, upgrade, weapon);
            }
            // add to watch dog
            else
            {
                AddWatchdogItem(id, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        public void AddBoughtWeaponUpgrade(string upgradable_weapon_id, WeaponUpgradeRef upgradeRef)
        {
            AssignWeaponUpgrade(upgradable_weapon_id, upgradeRef.parameter_id, upgradeRef.id);
        }

        public bool IsWeaponEquipped(string weapon_id) { return gameState.Inventory.GetEquippedWeaponIds().Contains(weapon_id); }

        /// <summary>
        /// Base-upgrade twin of BuyWeaponUpgrade; its timer key is the store item id.
        /// </summary>
        public void BuyBaseUpgrade(StoreItemRef item, DateTime currentTime, bool instant)
        {
            var upgrade = item.item as UpgradeRef;
            if (IsUpgradePurchaised(upgrade.upgradable_item_id, upgrade.id))
                return;

            //remove watchdog item
            var baseUpgradeWatchdog = GetWatchdogItem(item.id);
            if (baseUpgradeWatchdog != null)
                gameState.WatchdogItems.Remove(baseUpgradeWatchdog);

            //create instant
            if (instant)
            {
                var oldPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                AddBoughtBaseUpgrade(item);
                OnAddIPowerItem(oldPower, upgrade, null);
            }
            // add to watch dog
            else
            {
                AddWatchdogItem(item.id, currentTime.AddSeconds(item.Get_timer()));
            }
        }

        /// <summary>
        /// Installs the base upgrade and tells the analytics calculator a base upgrade was added.
        /// </summary>
        public void AddBoughtBaseUpgrade(StoreItemRef storeItem)
        {
            var baseUpgrade = storeItem.item as BaseUpgradeRef;
            AssignBaseUpgrade(baseUpgrade.upgradable_item_id, baseUpgrade.parameter_id, baseUpgrade.id);
            Analytics.Calculator.BaseUpgradeWasAdded();
        }

        /// <summary>
        /// Sends one analytics event for the pack, then grants each contained item with the pack id
        /// as source.
        /// </summary>
        public void AddBoughtItemPack(ItemPackRef itemPack)
        {
            Env.gameAnalytics.ECO__ITEM_SOURCE(itemPack, EventSource.Store, itemPack.id);
            foreach (var storeItem in itemPack.storeItems)
            {
                _storeRules.AddStoreItemGeneric(storeItem, false, true, EventSource.Store, itemPack.id);
            }
        }

        /// <summary>
        /// Timer key for a weapon upgrade is "weaponId;upgradeId". Ids must not contain ';', or
        /// FinishWatchdogForItem would split them wrongly.
        /// </summary>
        public string GetWatchdogItemIdForWeaponUpgrade(EntityRef upgradableItem, UpgradeRef upgrade)
        {
            return upgradableItem.id + ";" + upgrade.id;
        }

        /// <summary>
        /// "w;u" gives two parts; an id without ';' gives one part, and empty pieces are dropped.
        /// </summary>
        public string[] TryGetWatchdogItemAsWeaponUpgradeData(string wdItemId)
        {
            return wdItemId.Split(";".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Applies the upgrade whose timer has ended. Two-part keys are weapon upgrades; single
        /// keys are looked up as store items and handled only when they sell a base upgrade. Other
        /// watchdog items, such as shields or offers, change nothing. The watchdog entry itself is
        /// not removed here.
        /// </summary>
        public void FinishWatchdogForItem(WatchdogItem item)
        {
            UpgradeRef upgrade = null;
            EntityRef mainItem = null;
            StoreItemRef sItem = null;

            string[] data = TryGetWatchdogItemAsWeaponUpgradeData(item.Id);
            if (data.Length > 1) // WEAPON UPGRADE
            {
                mainItem = reference.Find<PlayerWeaponRef>(data[0]);
                upgrade = reference.Find<WeaponUpgradeRef>(data[1]);
            }
            else
            {
                sItem = reference.Find<StoreItemRef>(item.Id);
                if (sItem != null)
                {
                    upgrade = sItem.item as UpgradeRef;
                }
            }

            if (upgrade != null)
            {
                if ((sItem != null) && (upgrade as BaseUpgradeRef != null) && (!IsUpgradePurchaised(upgrade.upgradable_item_id, upgrade.id)))
                {
                    var oldPower = InventoryUtils.GetBasePower(reference, gameState.Inventory);
                    AddBoughtBaseUpgrade(sItem);
                    OnAddIPowerItem(oldPower, upgrade, null);
                }

                if ((mainItem != null) && (upgrade as WeaponUpgradeRef) != null && (!IsUpgradePurchaised(mainItem.id, upgrade.id)))
                {
                    long oldPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);
                    AddBoughtWeaponUpgrade(mainItem.id, (upgrade as WeaponUpgradeRef));
                    OnAddIPowerItem(oldPower, upgrade, mainItem);
                }
            }
        }

        /// <summary>
        /// Computes the room-set group from `upgrades` before and after the change. When the group
        /// differs, a random room set for the new upgrades is chosen.
        /// </summary>
        public void AssignBaseUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
        {
            var upgrades = gameState.Inventory.GetUpgrades(item_id);
            var baseRoomSetGroupId = RefUtils.GetCurrentBaseRoomSetGroupId(reference, upgrades);
            gameState.Inventory.ChangeUpgrade(item_id, upgradeType, upgrade_id);
            var baseRoomSetGroupIdNext = RefUtils.GetCurrentBaseRoomSetGroupId(reference, upgrades);
            if (baseRoomSetGroupId != baseRoomSetGroupIdNext)
                gameState.Inventory.SetBaseRoomSet(RefUtils.GetRandomBaseRoomSetId(reference, upgrades));
        }

        public void AssignWeaponUpgrade(string item_id, UpgradeType upgradeType, string upgrade_id)
        {
            gameState.Inventory.ChangeUpgrade(item_id, upgradeType, upgrade_id);
        }
        #endregion

        /// <summary>
        /// Only one shield runs at a time: existing shields are removed, with their PVP-block
        /// adjustments, before the new one starts.
        /// </summary>
        public void EquipShield(StoreItemRef sItem, DateTime startTime)
        {
            var shield = sItem.item as ShieldRef;
            RemoveAllShields(startTime);
            AddShield(shield, startTime);
            _callbackReceiver.OnEquipItem(shield.id);
        }

        /// <summary>
        /// Grants the box's reward item with analytics off and the box id as source.
        /// </summary>
        public void GiveRewardForMysteryBox(string rewardItemId, string mysteryBoxId)
        {
            var item = reference.Find<StoreItemRef>(rewardItemId);
            _storeRules.AddStoreItemGeneric(item, false, false, EventSource.MysteryBox, mysteryBoxId);
        }

        #endregion

        #region Clan
        /// <summary>
        /// Stores the time the player left a clan.
        /// </summary>
        public void updateClanLeaveTime(DateTime clanLeaveTime)
        {
            gameState.lastClanLeaveTime = clanLeaveTime;
        }
        #endregion

        #region Energy
        /// <summary>
        /// Adds the whole bars regenerated since the last restore, up to the missing count. The
        /// timestamp advances only by the seconds those bars used, so partial progress carries
        /// over. With restore 600 s, max 5, 2 bars and 1500 s elapsed, 2 bars are added (4 total),
        /// the timestamp moves 1200 s and 300 s remain.
        /// </summary>
        public int GetEnergyParamsByTime(DateTime now) {
            var energyBars = gameState.PlayerData.EnergyBars;
            var maxEnergy = GetMaxEnergy();

            if (energyBars < maxEnergy) {
                DateTime lastTimeOfRestore = gameState.PlayerData.LastEnergyWaistOrRestore;
                double seconds = (now - lastTimeOfRestore).TotalSeconds;
                var restoreTime = RefUtils.GetInt(reference, "energy_restore_time");
                int fullEnergyBarsCount = (int)(seconds / restoreTime);
                int energyadded = fullEnergyBarsCount < maxEnergy - energyBars ? fullEnergyBarsCount : maxEnergy - energyBars;
                if (energyadded > 0) {
                    energyBars = energyBars + energyadded;
                    TimeSpan secondsOfFullEnergyBarsCount = new TimeSpan(0, 0, energyadded * restoreTime);
                    lastTimeOfRestore = lastTimeOfRestore + secondsOfFullEnergyBarsCount;
                    UpdateEnergyParams(energyBars, lastTimeOfRestore);
                }
            }
            return energyBars;
        }

        /// <summary>
        /// Compares stored bars directly; call GetEnergyParamsByTime first to apply regeneration.
        /// </summary>
        public bool CanConsumeEnergy(int count) {
            return gameState.PlayerData.EnergyBars >= count;
        }

        #endregion

        #region Settigns
        /// <summary>
        /// Stores the active leaderboard ids. Leaderboards other than TopScoreVP are matched to PVP
        /// events: a regular event becomes the current event, with the last one seen winning. A
        /// bracket event sets the bracket names and resolves the bracket ref id once, only when
        /// none is stored. With no bracket leaderboard, all bracket fields are cleared.
        /// </summary>
        public void UpdateLeaderboardsParams(List<LeaderboardInfo> activeLeaderboards, DateTime lastLeaderboardSync, string currentEventBracketLeaderboardNameForSend)
        {
            var leaderboardIds = new List<string>();
            string currentPVPEventLeaderboard = string.Empty;
            bool currentEventBracketLeaderboard = false;
            foreach (var leaderboard in activeLeaderboards)
            {
                leaderboardIds.Add(leaderboard.leaderboardZenmetorOnName);
                if (leaderboard.leaderboardZenmetorOnName != "TopScoreVP") {
                    var leaderBoardRef = reference.Find<PVPEventRef>(leaderboard.leaderboard);
                    if (leaderBoardRef != null) {
                        switch (leaderBoardRef.eventType) {
                            case EventType.PVPEvent:
                                currentPVPEventLeaderboard = leaderboard.leaderboard;
                                break;
                            case EventType.PVPBracketEvent:
                                gameState.PlayerData.CurrentBracketEventName = leaderboard.leaderboard;
                                gameState.PlayerData.CurrentBracketEventBracketName = currentEventBracketLeaderboardNameForSend;
                                if (string.IsNullOrEmpty(gameState.PlayerData.CurrentBracketEventBracketRefId)) {
                                    var bracketRef = GetLeaderboardBracketForEvent(gameState.PlayerData.CurrentBracketEventName);
                                    if (bracketRef != null)
                                        gameState.PlayerData.CurrentBracketEventBracketRefId = bracketRef.id;
                                }
                                currentEventBracketLeaderboard = true;
                                break;
                        }
                    }
                }
            }

            if (!currentEventBracketLeaderboard) {
                gameState.PlayerData.CurrentBracketEventName = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketName = string.Empty;
                gameState.PlayerData.CurrentBracketEventBracketRefId = string.Empty;
            }

            // Overwritten on every sync, so an empty string means no PVP event is active.
            gameState.PlayerData.CurrentEventName = currentPVPEventLeaderboard;
            gameState.PlayerData.ActiveLeaderboards = leaderboardIds;
            gameState.PlayerData.LastLeaderboardSync = lastLeaderboardSync;
        }

        public void SetGameSettings(bool musicEnabled, bool soundsEnabled, int sensivityLevel, bool notificationsEnabled, bool braggingEnabled)
        {
            gameState.gameSettingsData.MusicEnabled = musicEnabled;
            gameState.gameSettingsData.SoundsEnabled = soundsEnabled;
            gameState.gameSettingsData.SensivityLevel = sensivityLevel;
            gameState.gameSettingsData.NotificationsEnabled = notificationsEnabled;
            gameState.gameSettingsData.BraggingEnabled = braggingEnabled;
        }
        #endregion

        /// <summary>
        /// Pays all four currencies (each call fires a currency callback, even for 0), victory
        /// points and bracket rewards, then experience, then store items. AddExperience can in turn
        /// call back here for level-up rewards.
        /// </summary>
        public void GiveReward(RewardRef reward, DateTime now, EventSource eventSource)
        {
            AddCurrency(reward.sc, CountableItemType.sc, eventSource, true);
            AddCurrency(reward.hc, CountableItemType.hc, eventSource, true);
            AddCurrency(reward.tc, CountableItemType.tc, eventSource, true);
            AddCurrency(reward.fc, CountableItemType.fc, eventSource, true);
            AddPVPWinPoints(reward.vp);
            GiveBracketEventRewards(reward.vp, now);
            AddExperience(reward.xp, now);

            if (reward.store_item_ids.Count > 0)
            {
                foreach (var store_item in reward.store_item_ids)
                {
                    var itemRef = reference.Get<StoreItemRef>(store_item);
                    _storeRules.AddStoreItemGeneric(itemRef, false, true, eventSource);
                }
            }
        }

        /// <summary>
        /// A null list grants nothing.
        /// </summary>
        public void GiveStoreItems(List<string> storeItems, EventSource eventSource)
        {
            if (storeItems != null)
                foreach (var store_item in storeItems)
                {
                    var itemRef = reference.Get<StoreItemRef>(store_item);
                    _storeRules.AddStoreItemGeneric(itemRef, false, true, eventSource);
                }
        }

        #region Duels
        /// <summary>
        /// Must precede StartDuel and FinishDuel, which read ActiveDuelData.
        /// </summary>
        public void StoreDuelData(DuelData duelData) { gameState.ActiveDuelData = duelData; }
        #endregion

        #region Nickname
        /// <summary>
        /// The first change is free; later ones cost the configured HC amount, with the
        /// GetIntOrDefault fallback when the key is missing.
        /// </summary>
        public int GetChangeNicknamePrice()
        {
            return !gameState.nicknameChanged ? 0 : RefUtils.GetIntOrDefault(reference, "change_nickname_hc_cost");
        }
        
        public bool IsCanChangeNickname()
        {
            int price = GetChangeNicknamePrice();
            // A free change always passes, since the shortfall for 0 is 0.
            return GetLackOfCurrency(CountableItemType.hc, price) <= 0;
        }

        public void ChangeNickname(string nickname)
        {
            gameState.nickname = nickname;
        }

        /// <summary>
        /// The flag is set after charging, so the next call is priced as a paid change.
        /// </summary>
        public void ConsumeResourceForChangeNickname()
        {
            int price = GetChangeNicknamePrice();
            ConsumeCurrency(CountableItemType.hc, price, false);
            gameState.nicknameChanged = true;
        }
        #endregion

        public void SetTutorialStep(TutorialData.Step tutorialStep)
        {
            PlayRulesTutorial.SetStep(this, tutorialStep);
        }

        #region VIPEvents
        public VIPEventRef RefreshAndGetCurrentVIPEvent()
        {
            PlayRulesVIPEvent.RefreshVIPEvent(this);
            return PlayRulesVIPEvent.GetCurrentVIPEvent(this);
        }

        public void GiveVIPEventReward(string rewardId)
        {
            var rewardRef = reference.Find<VIPEventRewardRef>(rewardId);
            PlayRulesVIPEvent.GiveReward(this, rewardRef);
        }
        #endregion

        #region Push notifictaions

        /// <summary>
        /// The prize is paid once; after PushNotificationsPrized is set the amount is 0.
        /// </summary>
        public int GetPushNotificationPrize()
        {
            int currencyAmount = 0;
            if (!gameState.PushNotificationsPrized)
            {
                currencyAmount = RefUtils.GetIntOrDefault(Env.play.reference, "push_notifications_prize");
            }
            return currencyAmount;
        }

        /// <summary>
        /// Marks the prize as taken and pays the given amount in hard currency.
        /// </summary>
        public void OnPushNotificationsButtonPressed(long currencyAmount)
        {
            gameState.PushNotificationsPrized = true;
            AddCurrency(currencyAmount, CountableItemType.hc, EventSource.PushNot, true);
        }
        #endregion

        #region RateMe

        /// <summary>
        /// Marks the rating prompt as answered.
        /// </summary>
        public void OnRatedOrDeniedButtonPressed() { gameState.RatedOrDenied = true; }

        #endregion

        #region Matchmaking

        /// <summary>
        /// Each paid search raises the find counter, which makes the next GetPvpFindPrice step up;
        /// free tutorial searches do not.
        /// </summary>
        public void ProcessFindingOpponent(string botId)
        {
            if (!gameState.TutorialData.PVPIsFree())
                gameState.consecutivePvpFinds++;
            gameState.PvPBot = botId;
        }

        #endregion
        #region Currency

        public void AddCurrency(long amount, CountableItemType currency, EventSource source, bool withAnalytic)
        {
            AddCurrency(amount, currency, source, withAnalytic, null);
        }

        /// <summary>
        /// Adds currency and reports the new balance. Third currency is capped by the vault: with
        /// cap 1000 and 900 held, adding 300 adds 100. A balance already over the cap adds 0.
        /// Analytics record the capped amount and only when it is positive.
        /// </summary>
        public void AddCurrency(long amount, CountableItemType currency, EventSource source, bool withAnalytic, string sourceOverride)
        {
            long newAmount = 0;
            switch (currency)
            {
            case CountableItemType.hc:
                gameState.Inventory.AddHardCurrency(amount);
                newAmount = gameState.Inventory.HardCurrency;
                break;
            case CountableItemType.sc:
                gameState.Inventory.AddSoftCurrency(amount);
                newAmount = gameState.Inventory.SoftCurrency;
                break;
            case CountableItemType.tc:
                var limitForVault = (long)GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap);
                if ((amount + gameState.Inventory.ThirdCurrency) > limitForVault)
                    amount = limitForVault - gameState.Inventory.ThirdCurrency;
                gameState.Inventory.AddThirdCurrency(amount <= 0 ? 0 : amount);
                newAmount = gameState.Inventory.ThirdCurrency;
                break;
            case CountableItemType.fc:
                gameState.Inventory.AddFourthCurrency(amount);
                newAmount = gameState.Inventory.FourthCurrency;
                break;
            }

            _callbackReceiver.OnCurrencyAmountChanged(currency, newAmount);

            if (amount > 0)
            {
                if (withAnalytic)
                    Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(amount, currency, source, null, sourceOverride);
            }
        }

        /// <summary>
        /// Uses the tier 1 coefficients for any conversion.
        /// </summary>
        public void ConsumeCurrency(CountableItemType currency, long amount, bool withConversion = false)
        {
            var coeffs = GetCoeffsByTier(1.0f);
            ConsumeCurrency(null, currency, amount, withConversion, coeffs);
        }

        /// <summary>
        /// With conversion, the shortfall is converted and charged in hard currency, and the rest
        /// is charged in the original currency. For example, price 150 SC with 100 held: the 50
        /// missing are paid in HC and 100 SC are spent. Analytics record the HC sink, the converted
        /// acquisition and, when an item is given, the full price.
        /// </summary>
        public void ConsumeCurrency(StoreItemRef item, CountableItemType currency, long amount, bool withConversion, TierCoefficientsRef coeffs, EntityRef purchaisedItem = null, EntityRef mainItem = null)
        {
            if (withConversion)
            {
                long lack = GetLackOfCurrency(currency, amount);
                long hcPrice = GetConvertedHCPrice(currency, coeffs, lack);
                // The inner charges pass a null store item so they log no sink of their own; the
                // sinks are logged explicitly here.
                ConsumeCurrency(null, CountableItemType.hc, hcPrice);
                Env.gameAnalytics.ECO__CURRENCY_SINK(hcPrice, CountableItemType.hc, currency == CountableItemType.sc ? Analytics.SINK_REASON.PURCHASE_BY_CONVERT_SC : Analytics.SINK_REASON.PURCHASE_BY_CONVERT_TC, item);
                Env.gameAnalytics.ECO__CURRENCY_ACQUIRED(lack, currency, EventSource.Conversion, item);
                ConsumeCurrency(null, currency, amount - lack);
                if (item != null)
                    Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, item, purchaisedItem, mainItem);
            }
            else
            {
                ConsumeCurrency(item, currency, amount, purchaisedItem, mainItem);
            }
        }

        /// <summary>
        /// Amounts of zero or less do nothing. Hard-currency spending also advances the VIP event
        /// state.
        /// </summary>
        public void ConsumeCurrency(StoreItemRef sItem, CountableItemType currency, long amount, EntityRef purchaisedItem = null, EntityRef mainItem = null)
        {
            if (amount <= 0) return;

            long newAmount = 0;
            switch (currency)
            {
            case CountableItemType.sc:
                gameState.Inventory.ConsumeSoftCurrency(amount);
                newAmount = gameState.Inventory.SoftCurrency;
                break;
            case CountableItemType.hc:
                gameState.Inventory.ConsumeHardCurrency(amount);
                newAmount = gameState.Inventory.HardCurrency;
                PlayRulesVIPEvent.UpdateVIPEventState(this, amount);
                break;
            case CountableItemType.tc:
                gameState.Inventory.ConsumeThirdCurrency(amount);
                newAmount = gameState.Inventory.ThirdCurrency;
                break;
            case CountableItemType.fc:
                gameState.Inventory.ConsumeFourthCurrency(amount);
                newAmount = gameState.Inventory.FourthCurrency;
                break;
            // The distinct_by_id currency spends free spins of a mystery box. It needs sItem to be
            // a MysteryBoxRef, consumes only when the box is free, and sends no currency callback.
            case CountableItemType.distinct_by_id:
                var freeSpinItem = sItem as MysteryBoxRef;
                if (freeSpinItem.is_free && currency == CountableItemType.distinct_by_id) {
                    gameState.Inventory.ConsumeItem(freeSpinItem.GetFreeSpinCountableRef().id, amount);
                }
                break;
            }
            if (currency != CountableItemType.distinct_by_id) {
                _callbackReceiver.OnCurrencyAmountChanged(currency, newAmount);
            }

            if (sItem != null)
            {
                Env.gameAnalytics.ECO__CURRENCY_SINK(amount, currency, sItem, purchaisedItem, mainItem);
            }
        }

        #endregion

        #region Items

        /// <summary>
        /// True while at least one unit of that countable is held.
        /// </summary>
        public bool CanConsumeItem(CountableItemType type) { return GetAmount(type) > 0; }

        /// <summary>
        /// Spends one energy item and restores its bars, clamped to the maximum.
        /// </summary>
        public void ConsumeEnergyItem(CountableItemType type)
        {
            gameState.Inventory.ConsumeItem(CountableItem.id(type), 1);
            gameState.PlayerData.EnergyBars += reference.Get<EnergyRef>(CountableItem.id(type)).restored_energy_count;
            if (gameState.PlayerData.EnergyBars > GetMaxEnergy())
            {
                gameState.PlayerData.EnergyBars = GetMaxEnergy();
            }
        }

        /// <summary>
        /// Fills energy to the configured maximum.
        /// </summary>
        void SetEnergyToMax() { gameState.PlayerData.EnergyBars = GetMaxEnergy(); }

        /// <summary>
        /// Empties energy and restarts the restore clock at now.
        /// </summary>
        void ClearEnergy(DateTime now) { UpdateEnergyParams(0, now); }

        #endregion

        #region Shields
        /// <summary>
        /// Iterates backwards so RemoveAt does not skip entries. It drops all running upgrade
        /// timers, then every installed upgrade.
        /// </summary>
        void RemoveAllUpgrades()
        {
            for (var i = gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                var wdi = gameState.WatchdogItems[i];
                var ent = reference.Find<EntityRef>(wdi.Id);
                if (ent is UpgradeRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                }
            }

            gameState.Inventory.ClearUpgrades();
        }

        /// <summary>
        /// Removes every running shield, iterating backwards. When a removed shield lasted at least
        /// as long as the current PVP block, the block is shortened to now, or to the end of the
        /// latest base attack if that is later.
        /// </summary>
        void RemoveAllShields(DateTime curTime)
        {
            for (var i = gameState.WatchdogItems.Count - 1; i >= 0; i--)
            {
                var wdi = gameState.WatchdogItems[i];
                var ent = reference.Find<EntityRef>(wdi.Id);
                if (ent is ShieldRef)
                {
                    gameState.WatchdogItems.RemoveAt(i);
                    if (wdi.ExpirationTime >= gameState.PlayerData.pvpUnBlockTime )
                    {
                        if (curTime < gameState.PlayerData.baseAttackedMaxTimeOfFinish)
                        {
                            gameState.PlayerData.pvpUnBlockTime = gameState.PlayerData.baseAttackedMaxTimeOfFinish;
                        }
                        else
                        {
                            gameState.PlayerData.pvpUnBlockTime = curTime;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The PVP block only ever moves later. A shield shorter than an existing block does not
        /// shorten it, but it still gets its own timer.
        /// </summary>
        void AddShield(ShieldRef shield, DateTime startTime)
        {
            DateTime shieldTimer = startTime.AddSeconds(shield.duration);
            if (gameState.PlayerData.pvpUnBlockTime < shieldTimer)
            {
                gameState.PlayerData.pvpUnBlockTime = shieldTimer;
            }

            AddWatchdogItem(shield.id, shieldTimer);
        }
        #endregion
        #region Weapon
        /// <summary>
        /// Searches the player's equipped weapon ids.
        /// </summary>
        public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType) { return GetEquippedWeaponByType(weaponType, gameState.Inventory.GetEquippedWeaponIds().ToList()); }

        /// <summary>
        /// First equipped weapon whose type matches; null when none.
        /// </summary>
        public PlayerWeaponRef GetEquippedWeaponByType(WeaponType weaponType, List<string> equippedWeaponIds)
        {
            foreach (var id in equippedWeaponIds)
            {
                var item = reference.Find<PlayerWeaponRef>(id);
                if (item.Get_type() == weaponType) return item;
            }

            return null;
        }

        /// <summary>
        /// Resolves each owned weapon id to its reference.
        /// </summary>
        public List<WeaponRef> GetWeaponItems()
        {
            var ret = new List<WeaponRef>();

            foreach (var id in gameState.Inventory.GetAllWeapons())
            {
                var item = reference.Find<PlayerWeaponRef>(id);
                ret.Add(item);
            }

            return ret;
        }
        #endregion

        #region Utils
        void UpdateEnergyParams(int energyBars, DateTime lastEnergyWaistOrRestore)
        {
            gameState.PlayerData.EnergyBars = energyBars;
            gameState.PlayerData.LastEnergyWaistOrRestore = lastEnergyWaistOrRestore;
        }

        /// <summary>
        /// Collectable amount is the available supply limited by free vault space; with less than 1
        /// unit of space nothing can be collected.
        /// </summary>
        public double GetCollectableSupplyCount(DateTime currentTime)
        {
            var supplyAvailable = GetAvailableSupply(currentTime);

            var freeSpace = GetInitEconomyBaseParameter(UpgradeType.base_parameter_vault_cap) - gameState.Inventory.ThirdCurrency;
            if (freeSpace >= 1)
            {
                return Math.Min(freeSpace, supplyAvailable);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Supply storage cap at the current base tier.
        /// </summary>
        public double GetSupplyCap()
        {
            return GetInitEconomyBaseParameter(UpgradeType.base_parameter_supply_cap);
        }

        /// <summary>
        /// Converts the per-hour rate to per-millisecond: 3600 per hour gives 0.001 per ms.
        /// </summary>
        public double GetSupplyGenerationSpeed()
        {
            return GetInitEconomyBaseParameter(UpgradeType.base_parameter_tc_generation_per_hour)/3600/1000;
        }

        /// <summary>
        /// Accrues supply only when the elapsed time yields more than one unit, adds it, caps it
        /// and moves the collect timestamp. With 0.001 per ms and 2500 ms passed, 2.5 units are
        /// added and the timestamp is set 500 ms before current. Below the threshold nothing
        /// changes.
        /// </summary>
        public double GetAvailableSupply(DateTime current, double generationSpeed, double supplyCap)
        {
            var msPassed = (long) (current - gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;
            if (msPassed*generationSpeed > 1)
            {
                var newCount = gameState.PlayerData.SupplyCountNew + msPassed*generationSpeed;
                gameState.PlayerData.SupplyCountNew = Math.Min(newCount, supplyCap);
                gameState.PlayerData.LastTimeOfCollectSupply = current.AddMilliseconds(Math.Round(-msPassed%(1.0/generationSpeed)));
            }
            return gameState.PlayerData.SupplyCountNew;
        }

        /// <summary>
        /// Same threshold test, delegating with the current rate and cap; returns the stored supply
        /// either way.
        /// </summary>
        public double GetAvailableSupply(DateTime current)
        {
            var msPassed = (long)(current - gameState.PlayerData.LastTimeOfCollectSupply).TotalMilliseconds;
            var generationSpeed = GetSupplyGenerationSpeed();
            if (msPassed*generationSpeed > 1)
            {
                GetAvailableSupply(current, generationSpeed, GetSupplyCap());
            }
            return gameState.PlayerData.SupplyCountNew;
        }

        /// <summary>
        /// Vault steal percentage for the player's current base tier.
        /// </summary>
        private float GetStolenPercentVault()
        {
            var tier = InventoryUtils.GetBaseTier(reference, InventoryUtils.GetBaseUpgrades(gameState.Inventory));
            var baseInfoRef = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
            return baseInfoRef.steal_from_vault;
        }

        /// <summary>
        /// Supply steal percentage for the player's current base tier.
        /// </summary>
        private float GetStolenPercentSupply()
        {
            var tier = InventoryUtils.GetBaseTier(reference, InventoryUtils.GetBaseUpgrades(gameState.Inventory));
            var baseInfoRef = reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
            return baseInfoRef.steal_from_supply;
        }

        /// <summary>
        /// Economy parameter, such as vault cap or supply rate, at the tier implied by the player's
        /// base upgrades.
        /// </summary>
        public double GetInitEconomyBaseParameter(UpgradeType paramType)
        {
            var upgrades = InventoryUtils.GetBaseUpgrades(gameState.Inventory);
            var tier = InventoryUtils.GetBaseTier(reference, upgrades);
            return InventoryUtils.GetEconomyBaseParameter(reference, paramType, tier, upgrades);
        }
        #endregion

        #region PersonalRules
        /// <summary>
        /// One weapon per type: the equipped weapon of the same type is unequipped first. Attack
        /// power is sampled before the change and a callback fires when the new value differs.
        /// </summary>
        public void EquipWeapon(string id)
        {
            if (gameState.Inventory.CanWeaponBeEquipped(id)) {
                var weapon = reference.Find<PlayerWeaponRef>(id);
                long oldPower = InventoryUtils.GetWeaponAttackPower(reference, gameState.Inventory);

                var type = weapon.Get_type();
                var equippedWeapon = GetEquippedWeaponByType(type);
                if (equippedWeapon != null) {
                    gameState.Inventory.UnequipWeapon(equippedWeapon.id);
                }

                gameState.Inventory.EquipWeapon(id);
                _callbackReceiver.OnEquipItem(id);

                long newPower = InventoryUtils.GetPower(reference, weapon, gameState.Inventory);
                if (newPower != oldPower)
                    _callbackReceiver.OnAttackPowerChanged(newPower);
            }
        }

        /// <summary>
        /// Ranks below 1 mean unranked and get nothing. Otherwise the reward whose place range
        /// contains the rank is given and returned, or null when none.
        /// </summary>
        public PVPEventRewardRef PVPEventFinished(long rank, string eventName, bool clanEvent, DateTime now)
        {
            if (rank < 1)
            {
                return null;
            }
            var reward = GetEventRewardForPlace(eventName, rank, clanEvent);

            if(reward != null)
                GiveReward(reward, now, EventSource.PVP);

            return reward;
        }

        /// <summary>
        /// Same as the event version, using the bracket's reward table.
        /// </summary>
        public PVPEventRewardRef PVPBracketEventFinished(long rank, string bracketId, DateTime now) {
            if (rank < 1) {
                return null;
            }
            var bracketReward = GetBracketEventRewardForPlace(bracketId, rank);
            
            if(bracketReward != null)
                GiveReward(bracketReward, now, EventSource.PVPBracket);

            return bracketReward;
        }

        /// <summary>
        /// When a PVP event ends, its name and final AP are kept as the last finished event, which
        /// GetLeaderboardBracketForEvent reads, and AP and streak reset. Bracket events only reset
        /// their points.
        /// </summary>
        public void EmptyEventVars(EventType eventType) {
            switch (eventType) {
                case EventType.PVPEvent:
                    if (!string.IsNullOrEmpty(gameState.PlayerData.CurrentEventName)) {
                        gameState.PlayerData.LastFinishedEventName = gameState.PlayerData.CurrentEventName;
                        gameState.PlayerData.APInLastFinishedEvent = gameState.AP;
                    }
                    gameState.AP = 0;
                    gameState.consecutiveWins = 0;
                    break;
                case EventType.PVPBracketEvent:
                    gameState.bracketEventPoints = 0;
                    break;
            }
        }

        /// <summary>
        /// Returns the event's clan or player reward table. Bracket events and empty ids yield an
        /// empty list.
        /// </summary>
        public List<PVPEventRewardRef> GetRewardsForEvent(string eventId, bool clanEvent = false)
        {
            if (!string.IsNullOrEmpty(eventId))
            {
                var evRef = reference.Get<PVPEventRef>(eventId);
                if (evRef != null && evRef.eventType != EventType.PVPBracketEvent)
                {
                    if (clanEvent)
                    {
                        return evRef.clanRewards;
                    }
                    return evRef.rewards;
                }
            }
            return new List<PVPEventRewardRef>();
        }
        
        /// <summary>
        /// The bracket's reward table, or an empty list for an empty id.
        /// </summary>
        public List<PVPEventRewardRef> GetRewardsForBracketEvent(string bracketId) {
            if (!string.IsNullOrEmpty(bracketId)) {
                var evRef = reference.Get<PVPEventBracketRef>(bracketId);
                if (evRef != null) {
                    return evRef.rewards;
                }
            }
            return new List<PVPEventRewardRef>();
        }

        /// <summary>
        /// Stores who and what the next brag message refers to.
        /// </summary>
        public void SetBragData(string opponentId, string mailId, bool onChallenge)
        {
            gameState.BragData.opponentId = opponentId;
            gameState.BragData.mailId = mailId;
            gameState.BragData.challenge = onChallenge;
        }

        public void ResetBragData()
        {
            gameState.BragData.Reset();
        }

        #endregion
        #region PlayRulesPVPTournament methods

        /// <summary>
        /// First reward with place_from ≤ place ≤ place_to. With ranges 1–1 and 2–10, place 5 gets
        /// the second.
        /// </summary>
        public PVPEventRewardRef GetEventRewardForPlace(string eventId, long place, bool clanEvent) { return GetRewardsForEvent(eventId, clanEvent).Find(reward => reward.place_from <= place && !(reward.place_to < place)); }

        public PVPEventRewardRef GetBracketEventRewardForPlace(string bracketId, long place) { return GetRewardsForBracketEvent(bracketId).Find(reward => reward.place_from <= place && !(reward.place_to < place)); }

        /// <summary>
        /// Rewards whose score threshold lies in (scorePrev, scoreCurrent]. With thresholds 100,
        /// 200 and 300, going from 150 to 310 yields 200 and 300.
        /// </summary>
        List<PVPEventRewardRef> GetEventRewardsForParticipating(string eventId, bool clanEvent, long scorePrev, long scoreCurrent) {
            return GetRewardsForEvent(eventId, clanEvent).FindAll(reward => reward.score > scorePrev && !(reward.score > scoreCurrent));
        }

        List<PVPEventRewardRef> GetBracketEventRewardsForParticipating(string bracketId, long scorePrev, long scoreCurrent) {
            return GetRewardsForBracketEvent(bracketId).FindAll(reward => reward.score > scorePrev && !(reward.score > scoreCurrent));
        }

        #endregion
        #region Drone tutorial

        /// <summary>
        /// Removes all craft parts, then grants exactly the tutorial recipe's ingredients, so the
        /// tutorial craft is the only one possible.
        /// </summary>
        void PrepareDroneTutorial()
        {
            gameState.Inventory.RemoveAllCountableItemsOfType<CraftPartRef>(reference);
            var recipe =  GetDroneTutorialStoreItemRef().craftRecipe;
            foreach (var ingredient in recipe.ingredients)
            {
                gameState.Inventory.AddCountableItem(ingredient.craftPartId, ingredient.amount);
            }
            gameState.DroneTutorialCompleted = false;
        }

        /// <summary>
        /// The tutorial drone store item id is read from the reference.
        /// </summary>
        public StoreItemRef GetDroneTutorialStoreItemRef()
        {
            var droneSupportId = RefUtils.GetString(reference, "tutorial_drone_id");
            return reference.Get<StoreItemRef>(droneSupportId);
        }

        /// <summary>
        /// Spends the recipe's ingredients, grants the drone without analytics and marks the
        /// tutorial done.
        /// </summary>
        public void CompleteDroneTutorial()
        {
            var storeItem = GetDroneTutorialStoreItemRef();
            _storeRules.ConsumeIngredients(storeItem.craftRecipe);
            _storeRules.AddStoreItemGeneric(storeItem, false, false, EventSource.Tutorial);
            gameState.DroneTutorialCompleted = true;
        }
        #endregion

        #region Support drone tutorial

        /// <summary>
        /// Keeps only the drone-weapon stacks matching the configured tutorial id, equips the
        /// first, and fuses 2 units of that same stack into itself. At least one such stack must
        /// exist.
        /// </summary>
        public void CompleteSupportDroneTutorial()
        {
            var dwData = new List<SupportDroneWeaponData64>(gameState.Inventory.GetSupportDroneWeapons());
            var fuseItemId = RefUtils.GetString(reference, "fuse_item_to_use_in_tutorial");
            dwData.RemoveAll(w => !w.Id.Equals(fuseItemId));
            FuseItemData[] datas = new FuseItemData[] { new FuseItemData() { id = dwData[0].Id, count = 2, inventoryIndex = dwData[0].Inventory_index } };

            for (int i = 0; i < 1; i++)
            {
                EquipItem(dwData[i].Id, dwData[i].Inventory_index);
            }

            FuseToItem(datas[0].id, datas[0].inventoryIndex, new List<FuseItemData>(datas));
            gameState.SupportDroneTutorialCompleted = true;
        }
        #endregion

        /// <summary>
        /// SpecifyKind relabels the time as UTC without converting it, so callers must pass a UTC
        /// value. Entries are appended, not replaced; GetWatchdogItem returns the first match.
        /// </summary>
        public void AddWatchdogItem(string itemId, DateTime expirationTimeUtc)
        {
            expirationTimeUtc = DateTime.SpecifyKind(expirationTimeUtc, DateTimeKind.Utc);
           
            gameState.WatchdogItems.Add(new WatchdogItem() {
                Id = itemId,
                ExpirationTime = expirationTimeUtc
            });
            _callbackReceiver.OnAddWatchdogItem(itemId);
        }

        /// <summary>
        /// Removes every entry with that id.
        /// </summary>
        public void RemoveWatchdogItems(string itemId)
        {
            gameState.WatchdogItems.RemoveAll(w => w.Id == itemId);
        }

        public WatchdogItem GetWatchdogItem(string itemId)
        {
            return gameState.WatchdogItems.Find(wdi => wdi.Id == itemId);
        }

        /// <summary>
        /// The price escalates with consecutive finds and stays at the last entry. With prices [0,
        /// 5, 10] and 7 finds it is 10. Free while the tutorial makes PVP free.
        /// </summary>
        public int GetPvpFindPrice()
        {
            if (gameState.TutorialData.PVPIsFree()) return 0;

            var currentFindPrices = GetPlayerLevelRef().pvp_find_prices;
            var fineIndex = gameState.consecutivePvpFinds;
            if (fineIndex >= currentFindPrices.Count)
                fineIndex = currentFindPrices.Count - 1;

            return currentFindPrices[fineIndex];
        }

        /// <summary>
        /// The currency id is read from the reference and converted to the enum.
        /// </summary>
        public CountableItemType GetPvpFindCurrency()
        {
            var pvp_find_currency = RefUtils.GetString(reference, "pvp_find_currency");
            return CountableItem.fromString(pvp_find_currency);
        }

        /// <summary>
        /// First store item that sells the entity with this id; null when none.
        /// </summary>
        public StoreItemRef GetStoreItemOf(string id)
        {
            return reference.GetAll<StoreItemRef>().Find(sItemRef => sItemRef.item.id == id);
        }

        /// <summary>
        /// Resolves a reference string key to a store item id, then finds that store item; null
        /// when the key is missing or empty.
        /// </summary>
        public StoreItemRef FindStoreItemRefByCommonRefId(string itemId)
        {
            var id = RefUtils.GetStringOrDefault(reference, itemId, null);
            return !string.IsNullOrEmpty(id) ? reference.Find<StoreItemRef>(id) : null;
        }

        #region Energy

        /// <summary>
        /// Maximum energy is read from the reference on each call.
        /// </summary>
        public int GetMaxEnergy()
        {
            return RefUtils.GetInt(reference, "energy_max_bars");
        }

        public int GetEnergy()
        {
            return gameState.PlayerData.EnergyBars;
        }
        #endregion
        /// <summary>
        /// Converts level plus fixed-point percent into absolute experience. A level beyond the
        /// table gives the top level's experience; level 0 or below counts as 1; the top level
        /// returns its own experience. Otherwise it interpolates: level 2 at 100 XP, level 3 at 300
        /// and percent 250,000,000 give 100 + 200 × 0.25 = 150.
        /// </summary>
        public int GetPlayerExpNew(int level, int levelPercent)
        {
            var sortedList = PlayerLevelRef.GetAllSorted(reference);
            if (sortedList.Count < level)
                return sortedList[sortedList.Count - 1].level_experience;
            if (level <= 0) level = 1;
            var oldExpPlayerLvlRef = sortedList[level - 1];
            if (sortedList.Count == level)
                return oldExpPlayerLvlRef.level_experience;
            var currentMaxExpPlayerLvlRef = sortedList[level];
            // The cast to long keeps percent × experience gap, up to 1e9 times the gap, from
            // overflowing int.
            long plusExpLvl = levelPercent * (long)(currentMaxExpPlayerLvlRef.level_experience - oldExpPlayerLvlRef.level_experience) / ExpPercentPrecisionCoeff;
            return oldExpPlayerLvlRef.level_experience + (int)plusExpLvl;
        }

        /// <summary>
        /// The next walled-garden bot is the one with the lowest order among bots not yet beaten;
        /// null when all are completed.
        /// </summary>
        public PVPWalledGardenBotRef GetCurrentWalledGardenBot()
        {
            var botsAvailable = new List<PVPWalledGardenBotRef>(reference.GetAll<PVPWalledGardenBotRef>());
            gameState.PlayerData.CompletedMissions_02.ForEach((mission) =>
                                                              {
                                                                  var bot = reference.Find<PVPWalledGardenBotRef>(mission.Id);
                                                                  if (bot != null)
                                                                      botsAvailable.Remove(bot);
                                                              });

            botsAvailable.Sort((x, y) => x.order.CompareTo(y.order));
            if (botsAvailable.Count > 0)
            {
                return botsAvailable[0];
            }
            return null;
        }

        /// <summary>
        /// Builds the bot's opponent stats from its unit set, with no upgrades, the default body
        /// skin and an empty drone.
        /// </summary>
        public OpponentStatsPVP CreateWalledGardenOpponent( PVPWalledGardenBotRef botRef )
        {
            var unitSet = reference.Get<BaseUnitSetRef>( botRef.unit_set_id );

            OpponentBasePVP botBaseData = new OpponentBasePVP()
            {
                UnitSetId = botRef.unit_set_id,
                power = unitSet.power,
                Upgrades = new UpgradesData()
            };

            OpponentStatsPVP botData = new OpponentStatsPVP()
            {
                name = string.Empty,
                level = botRef.level,
                victoryPoints = botRef.VP,
                baseData = botBaseData,
                opponentSkin = RefUtils.GetString(reference, "default_player_body_skin_id"),
                supportDrone = new SupportDroneData64(),
                equippedSupportDroneWeapons = new List<SupportDroneWeaponData64>()
            };
            return botData;
        }

        /// <summary>
        /// The opponent's victory points mirror the player's: the player's lose reward is the
        /// opponent's win value, and the reverse.
        /// </summary>
        public DuelData CreateWalledGardenDuelData( PVPWalledGardenBotRef botRef )
        {
            var winReward = reference.Get<RewardRef>(botRef.reward_id_win);
            var loseReward = reference.Get<RewardRef>(botRef.reward_id_lose);

            DuelData duelData = new DuelData()
            {
                opponentRoomSetId = botRef.room_set_id,
                resultSelf = new DuelResultData()
                {
                    victoryPointsOnWin = winReward.vp,
                    victoryPointsOnLose = loseReward.vp,
                    tcVaultRewardWin = winReward.tc,
                },
                resultOpponent = new DuelResultData()
                {
                    victoryPointsOnWin = loseReward.vp,
                    victoryPointsOnLose = winReward.vp,
                },
            };
            return duelData;
        }

        /// <summary>
        /// Missing rewards give 0 victory points and vault currency; AP follows the active event's
        /// win or loss value.
        /// </summary>
        public RewardData CreateRewardDataFromRewardRef(bool win, RewardRef reward)
        {
            return new RewardData()
            {
                Win = win,
                VictoryPoints = reward == null ? 0 : reward.vp,
                ThirdCurrencyVault = reward == null ? 0 : reward.tc,
                AP = GetAPEventReward(win)
            };
        }

        #region Drone
        /// <summary>
        /// Drone entry linked to the given id at the given level; null when none.
        /// </summary>
        public DroneRef GetDroneForLevel(string droneId, int sentryGunLevel) { return reference.GetAll<DroneRef>().Find(d => d.drone_link == droneId && d.level == sentryGunLevel); }
        #endregion

        #region CVA

        /// <summary>
        /// Offers only for regular missions, not walled-garden bots and not missions that block
        /// ads. The map mask combines Mission with the short- or long-range flag. The first offer
        /// whose cooldown is not running is returned.
        /// </summary>
        public CVAMissionRewardRef GetCVAOffer(bool win)
        {
            var mission = reference.Find<MissionRef>(gameState.ActiveMissionID);
            if (mission != null && reference.Find<PVPWalledGardenBotRef>(mission.id) == null && !mission.block_cva)
            {
                var shortRange = mission.GetMissionRoomSetType() == RoomWaveSet.RoomSetType.ShortRange;
                var offers = GetAvailableMissionRewardOffers(win ? CVAMissionResultType.Success : CVAMissionResultType.Failed, (int)(CVAMapType.Mission | (shortRange ? CVAMapType.MissionSR : CVAMapType.MissionLR)), mission.mission_type.ToString());
                if (offers.Count > 0)
                    return offers.First<CVAMissionRewardRef>();
            }
            return null;
        }

        /// <summary>
        /// None during the tutorial. Out of energy, energy offers come first: FullLost after a
        /// full-energy offer was viewed, otherwise NoEnergyAtStart. Otherwise a PVP map offer by
        /// the opponent room set's range is picked, which needs ActiveDuelData.
        /// </summary>
        public CVAOfferRef GetCVAPVPOffer(bool win)
        {
            if (gameState.TutorialData.InProgress()) return null;

            if (gameState.PlayerData.EnergyBars == 0)
            {
                var energyOffers = GetAvailableEnergyOffers(gameState.isFullEngergyCVAViewed ? CVAEnergyEventType.FullLost : CVAEnergyEventType.NoEnergyAtStart);
                if (energyOffers.Count > 0)
                    return energyOffers.First<CVAEnergyRewardRef>();
            }
            var baseRoomSet = reference.Get<BaseRoomSetRef>(gameState.ActiveDuelData.opponentRoomSetId);
            var shortRangeMap = baseRoomSet.GetMissionRoomSetType() == RoomWaveSet.RoomSetType.ShortRange;
            var offers = GetAvailableMissionRewardOffers(win ? CVAMissionResultType.Success : CVAMissionResultType.Failed, (int)(CVAMapType.PVP | (shortRangeMap ? CVAMapType.PVPSR : CVAMapType.PVPLR)), MissionType.pvp.ToString());
            if (offers.Count > 0)
                return offers.First<CVAMissionRewardRef>();
            return null;
        }

        /// <summary>
        /// An offer is available only while no watchdog item with its id exists, meaning its
        /// cooldown is not running.
        /// </summary>
        public List<CVAEnergyRewardRef> GetAvailableEnergyOffers(CVAEnergyEventType energyEventType)
        {
            var offers = reference.GetAll<CVAEnergyRewardRef>();
            return offers.FindAll(of => of.energyEventType == energyEventType && GetWatchdogItem(of.id) == null);
        }

        /// <summary>
        /// Keeps offers for this result whose map flags overlap the given mask and whose cooldown
        /// is not running.
        /// </summary>
        public List<CVAMissionRewardRef> GetAvailableMissionRewardOffers(CVAMissionResultType missionResultType, int mapType, string missionType)
        {
            var offers = reference.GetAll<CVAMissionRewardRef>();
            return offers.FindAll(of => of.missionResult == missionResultType && ((int)of.mapType & mapType) != 0 && GetWatchdogItem(of.id) == null);
        }

        /// <summary>
        /// Also filters by mission type; an empty missionTypes matches any type, otherwise a
        /// substring test is used.
        /// </summary>
        public List<CVAMissionDoubleRewardRef> GetAvailableMissionDoubleRewardOffers(CVAMissionResultType missionResultType, int mapType, string missionType)
        {
            var offers = reference.GetAll<CVAMissionDoubleRewardRef>();
            return offers.FindAll(of => of.missionResult == missionResultType && ((int)of.mapType & mapType) != 0 && (string.IsNullOrEmpty(of.missionTypes) || of.missionTypes.Contains(missionType)) && GetWatchdogItem(of.id) == null);
        }

        /// <summary>
        /// Finds the offer whose zone-id keys resolve through the reference to this zone id; empty
        /// string when none.
        /// </summary>
        public string GetCVAOfferIdByAdcolonyZoneId(string zoneId)
        {
            var offer = reference.GetAll<CVAOfferRef>().Find(of => of.adColonyZoneIds.Any(s => RefUtils.GetString(reference, s) == zoneId));
            return offer == null ? string.Empty : offer.id;
        }

        /// <summary>
        /// Free-item offers grant their item; double-reward offers pay the most recently saved
        /// mission; any other offer gives its reward. Unknown ids do nothing.
        /// </summary>
        public void GetCVAOfferReward(string offerId, DateTime now)
        {
            var offerRef = reference.Find<CVAOfferRef>(offerId);
            if ( offerRef != null)
            {
                if (offerRef as CVAFreeItemsRef != null) {
                    GiveFreeItemsReward(offerRef as CVAFreeItemsRef, now);
                    return;
                }

                if (offerRef as CVAMissionDoubleRewardRef != null) {
                    if (gameState.doubleRewardCVAMissions.Count > 0) {
                        GiveCVADoubleMissionReward(gameState.doubleRewardCVAMissions[gameState.doubleRewardCVAMissions.Count - 1]);
                    }
                    return;
                }

                var rewardRef = reference.Find<RewardRef>(offerRef.rewardItemId);
                if (rewardRef != null) {
                    GiveReward(rewardRef, now, EventSource.CVA);
                }
            }
        }

        /// <summary>
        /// Double-reward offers apply only to regular missions that allow ads, and only for
        /// successes.
        /// </summary>
        public CVAOfferRef GetDoubleMissionRewardCVAOffer(string missionId)
        {
            var mission = reference.Get<MissionRef>(missionId);
            if (mission != null && reference.Find<PVPWalledGardenBotRef>(mission.id) == null && !mission.block_cva)
            {
                var offers = GetAvailableMissionDoubleRewardOffers(CVAMissionResultType.Success, CVAMapType.Mission, mission.mission_type.ToString());
                return offers != null && offers.Count > 0 ? offers[0] : null;
            }
            return null;
        }

        /// <summary>
        /// Null while the configured free-items offer is cooling down.
        /// </summary>
        public CVAOfferRef GetFreeItemsCVAOffer() {
            var offerFound = reference.Get<CVAFreeItemsRef>(RefUtils.GetString(reference, "free_items_cva_offer_id"));
            if (GetWatchdogItem(offerFound.id) == null) {
                return offerFound;
            }
            return null;
        }
        /// <summary>
        /// The offer becomes available at its cooldown expiry, or now when no cooldown is running.
        /// </summary>
        public DateTime GetFreeItemsCVAOfferAvailableTime(DateTime currentTime) {
            var offerFound = reference.Get<CVAFreeItemsRef>(RefUtils.GetString(reference, "free_items_cva_offer_id"));
            var wdi = GetWatchdogItem(offerFound.id);
            if (wdi != null) {
                return wdi.ExpirationTime;
            }
            return currentTime;
        }

        /// <summary>
        /// The cooldown starts only when the period is positive; one unit of the reward countable
        /// is granted.
        /// </summary>
        public void GiveFreeItemsReward(CVAFreeItemsRef offer, DateTime currentTime) {
            if (offer.periodInHours > 0) {
                AddWatchdogItem(offer.id, currentTime.AddHours(offer.periodInHours));
            }
            AddCountable(offer.rewardItemId, 1);
        }

        /// <summary>
        /// Only the mission just played, once completed and with an eligible offer, is queued for a
        /// double reward; the offer's cooldown starts if it has a period.
        /// </summary>
        public bool SaveDoubleRewardCVAMission(string missionId, DateTime completeTime)
        {
            if (gameState.LastPlayedMissionID == missionId && IsMissionCompleted(missionId))
            {
                var offerRef = GetDoubleMissionRewardCVAOffer(missionId);
                if (offerRef != null)
                {
                    if (offerRef.periodInHours > 0)
                        AddWatchdogItem(offerRef.id, completeTime.AddHours(offerRef.periodInHours));
                    gameState.doubleRewardCVAMissions.Add(missionId);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pays the mission's win currencies once more (no experience, victory points or items),
        /// then removes one queued entry. When the queue exists but lacks the id, nothing happens.
        /// </summary>
        public void GiveCVADoubleMissionReward(string missionId)
        {
            if (gameState.doubleRewardCVAMissions != null && !gameState.doubleRewardCVAMissions.Contains(missionId))
                return;
            var mission = reference.Find<MissionRef>(missionId);
            if (mission != null && !mission.block_cva)
            {
                var reward = reference.Find<RewardRef>(mission.reward_id_win);
                if (reward != null)
                {
                    AddCurrency(reward.sc, CountableItemType.sc, EventSource.CVA, true);
                    AddCurrency(reward.hc, CountableItemType.hc, EventSource.CVA, true);
                    AddCurrency(reward.tc, CountableItemType.tc, EventSource.CVA, true);
                    AddCurrency(reward.fc, CountableItemType.fc, EventSource.CVA, true);
                }
            }
            gameState.doubleRewardCVAMissions.Remove(missionId);
        }

        #endregion

        #region Conversion

        /// <summary>
        /// A conversion is available when a rule exists; time-based rules also need at least two
        /// points to interpolate between.
        /// </summary>
        public bool IsConvertionAvailable(ConversionType fromType, ConversionType toType, long val)
        {
            var convRef = GetConversionRef(fromType, toType);
            return convRef != null && (fromType != ConversionType.time || convRef.points.Count > 1);
        }

        /// <summary>
        /// Piecewise-linear interpolation over the rule's points, stopping at the first point above
        /// val. With points (60, 1) and (3600, 10), 1800 seconds gives 9/3540 × 1740 + 1 ≈ 5.42,
        /// rounded up to 6. A value past the last point extrapolates from the last two points.
        /// </summary>
        public long GetConvertedTimeToHCPrice(int val)
        {
            var convRef = GetConversionRef(ConversionType.time, ConversionType.hc);
            ConversionRef.Point prevPoint = null;
            ConversionRef.Point nextPoint = new ConversionRef.Point();
            for (int i = 0; i < convRef.points.Count; i++)
            {
                prevPoint = nextPoint;
                nextPoint = convRef.points[i];
                if (nextPoint.value > val) break;
            }

            var result = (int)Math.Ceiling((float)(nextPoint.result - prevPoint.result) / (float)(nextPoint.value - prevPoint.value) * (val - prevPoint.value) + prevPoint.result);
            return result;
        }

        /// <summary>
        /// Scales by the from/to money coefficients, divides by the tier inflation coefficient
        /// (third or soft currency only, 1 otherwise), applies the premium and rounds up. For
        /// example, 50 with coefficients 1 and 10, inflation 2 and premium 1.5 gives 3.75, so 4.
        /// </summary>
        public long GetConvertedValue(ConversionType fromType, TierCoefficientsRef coeffs, ConversionType toType, long val)
        {
            var convRef = GetConversionRef(fromType, toType);
            var fromObject = reference.Get<CurrencyRef>(fromType.ToString());
            var toObject = reference.Get<CurrencyRef>(toType.ToString());
            var currenceyCiefficient = 1.0f;
            switch (fromType)
            {
            case ConversionType.tc:
                currenceyCiefficient = coeffs.Get_currency_inflation_coeff_tc();
                break;
            case ConversionType.sc:
                currenceyCiefficient = coeffs.Get_currency_inflation_coeff_sc();
                break;
            }

            double result = (double)val;
            result *= fromObject.Get_money_coeff();
            result /= toObject.Get_money_coeff();
            result /= currenceyCiefficient;
            result *= convRef.Get_premium_modifier();
            return (int)Math.Ceiling(result);
        }

        /// <summary>
        /// First rule matching both types; null when none.
        /// </summary>
        ConversionRef GetConversionRef(ConversionType fromType, ConversionType toType)
        {
            return reference.GetAll<ConversionRef>().Find(r => r.from_type == fromType && r.to_type == toType);
        }
        #endregion

        #region EndlessMode
        /// <summary>
        /// -1 switches GenerateDrop back to random rolls.
        /// </summary>
        public void ResetEndlessModeRewardIndex()
        {
            gameState.endlessModeCurrentRewardIndex = -1;
        }
        #endregion

        #region Challenges
        /// <summary>
        /// Refreshes the daily count first. Needs enough energy, fewer challenges today than the
        /// daily limit, and a mail not already used for a challenge revenge.
        /// </summary>
        public bool CanStartChallenge(string mailId, DateTime startTime, DateTime serverTime)
        {
            UpdateChallengesDay(startTime, serverTime);
            RevengedMailData mailData = null;
            if (!string.IsNullOrEmpty(mailId))
                mailData = gameState.ChallengeRevengedMails.Find(m => m.Id == mailId);
            
            return gameState.PlayerData.EnergyBars >= consts.challengeEnergyCost && gameState.PlayerData.ChallengesTodayCount < consts.challengePerDay && mailData == null;
        }

        /// <summary>
        /// Both times are shifted by the refresh offset and cut to midnight. When the client day is
        /// one past the server day, and the stored day equals the server's but not the client's,
        /// the count resets for the client day. When the server day is after the stored day, it
        /// resets for the server day. Otherwise the stored day just becomes the client day.
        /// </summary>
        public void UpdateChallengesDay(DateTime startTime, DateTime serverTime)
        {
            var curDayRef = startTime + new TimeSpan(consts.challengeRefreshHoursOffset, 0, 0);
            curDayRef = new DateTime(curDayRef.Year, curDayRef.Month, curDayRef.Day, 0, 0, 0);
            var serverDayRef = serverTime + new TimeSpan(consts.challengeRefreshHoursOffset, 0, 0);
            serverDayRef = new DateTime(serverDayRef.Year, serverDayRef.Month, serverDayRef.Day, 0, 0, 0);

            int yesterdayDay = curDayRef.AddDays(-1).DayOfYear;
            int startTimeDay = curDayRef.DayOfYear;
            int serverTimeDay = serverDayRef.DayOfYear;
            int challengesDayRefDay = gameState.PlayerData.ChallengesDay.DayOfYear;

            // These are day-of-year numbers, so this branch compares days within the year only.
            if (yesterdayDay == serverTimeDay && startTimeDay != challengesDayRefDay && serverTimeDay == challengesDayRefDay)
            {
                RefreshChallenges(curDayRef);
            }
            else if (serverDayRef > gameState.PlayerData.ChallengesDay)
            {
                RefreshChallenges(serverDayRef);
            }
            else
            {
                gameState.PlayerData.ChallengesDay = curDayRef;
            }
        }

        /// <summary>
        /// Must run before StartChallengeDuel; the tier stored here decides the drop group later.
        /// </summary>
        public void CreateChallengeDuelData(string opponentId, float baseTier)
        {
            gameState.ActiveChallengeDuelData = new ChallengeDuelData
            {
                opponentId = opponentId,
                baseTierOnStartDuel = baseTier
            };
        }

        /// <summary>
        /// Charges the challenge energy cost and counts the challenge toward today's limit.
        /// </summary>
        public void StartChallengeDuel(string mailID, DateTime startTime)
        {
            gameState.ActiveChallengeDuelData.revengeMailId = mailID;
            ConsumeEnergy(consts.challengeEnergyCost, startTime);
            gameState.PlayerData.ChallengesTodayCount++;
        }

        /// <summary>
        /// Win and loss values come from the reference with GetIntOrDefault fallbacks.
        /// </summary>
        public int GetChallengeDuelVictoryPointsCount(bool win)
        {
            var count = win ? RefUtils.GetIntOrDefault(Env.play.reference, "vp_win_challenge", 2) : RefUtils.GetIntOrDefault(Env.play.reference, "vp_lose_challenge");
            return count;
        }

        /// <summary>
        /// Challenges give only victory points, bracket progress and drops, with no experience or
        /// currency reward here, then clear the challenge.
        /// </summary>
        public void FinishChallengeDuel(RewardData reward, List<StoreItemRef> droppedStoreItems, DateTime now)
        {
            if (reward.Win && !string.IsNullOrEmpty(gameState.ActiveChallengeDuelData.revengeMailId))
            {
                gameState.ChallengeRevengedMails.Add(new RevengedMailData { Id = gameState.ActiveChallengeDuelData.revengeMailId });
            }
            
            AddPVPWinPoints(reward.VictoryPoints);
            GiveBracketEventRewards(reward.VictoryPoints, now);

            foreach (var droppedStoreItem in droppedStoreItems)
            {
                _storeRules.AddStoreItemGeneric(droppedStoreItem, false, true, EventSource.Game);
            }

            gameState.ActiveChallengeDuelData = null;
        }

        /// <summary>
        /// Drops roll from the group for the base tier recorded when the challenge started.
        /// </summary>
        public List<StoreItemRef> GetDropForChallenge(bool win)
        {
            if (win && gameState.ActiveChallengeDuelData != null)
            {
                return GenerateDrop(GetChallengeDropGroup(gameState.ActiveChallengeDuelData.baseTierOnStartDuel));
            }
            return new List<StoreItemRef>();
        }

        public string GetChallengeDropGroup(float tier)
        {
            var drop = string.Empty;
            var dropRew = GetChallengeRewardRef(tier);
            if (dropRew != null)
                drop = dropRew.Get_dropGroup_id();

            return drop;
        }

        /// <summary>
        /// Matches the tier by exact float equality; null when none.
        /// </summary>
        private ChallengeRewardsRef GetChallengeRewardRef(float tier)
        {
            var items = reference.GetAll<ChallengeRewardsRef>();
            if (items != null)
            {
                var dropRef = items.Find(d => d.base_tier == tier);
                return dropRef;
            }
            return null;
        }

        /// <summary>
        /// Zeroes today's count and stores the new challenge day.
        /// </summary>
        void RefreshChallenges(DateTime dayChallenge)
        {
            RefreshChallengesCountToday();
            gameState.PlayerData.ChallengesDay = dayChallenge;
        }

        public void RefreshChallengesCountToday()
        {
            gameState.PlayerData.ChallengesTodayCount = 0;
        }

        #endregion
        #region Body Skin
        public void AddBoughtBodySkin(StoreItemRef storeItem, bool withAnalytic, EventSource eventSource, string sourceOverride = null)
        {
            var id = storeItem.item.id;
            gameState.Inventory.AddBodySkin(id);
            _callbackReceiver.OnAddBodySkin(id);
            if (withAnalytic)
                Env.gameAnalytics.ECO__ITEM_SOURCE(storeItem, eventSource, sourceOverride);
        }
        #endregion

        #region Subscription
        /// <summary>
        /// Hard currency from a subscription is capped per period. Before the first grant, a single
        /// amount is compared with the cap. Within the first period the running total must stay
        /// within it. Later the allowance is the cap times the periods started: with period 28 and
        /// 30 days passed, two periods are allowed. A start in the future refuses.
        /// </summary>
        public bool CanAddHCBySubs(int amount, DateTime now)
        {
            long totalPerPeriod = RefUtils.GetIntOrDefault(reference, "SubsCurrencyTotalPerPeriod", 6840);
            if (!gameState.SubsStartHcAddTime.HasValue)
                return totalPerPeriod >= amount;

            // Both times are converted to local time before counting days.
            var startTime = gameState.SubsStartHcAddTime.Value.ToLocalTime();
            var localNow = now.ToLocalTime();
            if (startTime > localNow)
                return false;

            int period = RefUtils.GetIntOrDefault(reference, "SubsPeriod", 28);
            int daysPassed = (int)(localNow - startTime).TotalDays;
            if (daysPassed < period)
                return gameState.SubsHcTotalAmount + amount <= totalPerPeriod;

            int periodsCount = daysPassed / period;
            if (daysPassed % period != 0)
                periodsCount++;
            return periodsCount * totalPerPeriod >= gameState.SubsHcTotalAmount + amount;
        }

        /// <summary>
        /// The first grant starts the subscription period clock; every grant adds to the running
        /// total checked by CanAddHCBySubs.
        /// </summary>
        public void AddHCBySubs(int amount, DateTime now)
        {
            if (!gameState.SubsStartHcAddTime.HasValue)
                gameState.SubsStartHcAddTime = now;
            gameState.SubsHcTotalAmount += amount;
            AddCurrency(amount, CountableItemType.hc, EventSource.Cheat, true);
        }
        #endregion

        #region Clan push notifications
        /// <summary>
        /// Each value falls back to its default when the reference lacks the key.
        /// </summary>
        public ClanPushNotificationSettings GetClanPushNotificationSettings()
        {
            int messageLength = RefUtils.GetIntOrDefault(reference, "clan_push_notification_message_length", 128);
            int timeout = RefUtils.GetIntOrDefault(reference, "clan_push_notification_timeout_minutes", 60);
            int hcCost = RefUtils.GetIntOrDefault(reference, "clan_push_notification_hc_cost", 5);
            return new ClanPushNotificationSettings() { MessageLength = messageLength, Timeout = timeout, HCCost = hcCost };
        }

        /// <summary>
        /// A message is valid when the cooldown has passed (or is disabled), it is non-empty,
        /// within the length limit, and the player can pay the HC cost.
        /// </summary>
        public bool IsPushMessageValid(string message, DateTime time)
        {
            var settings = GetClanPushNotificationSettings();
            if (settings.Timeout > 0 && gameState.lastPushNotificationTime + TimeSpan.FromMinutes(settings.Timeout) > time)
                return false;
            if (string.IsNullOrEmpty(message))
                return false;
            if (message.Length > settings.MessageLength)
                return false;
            if (!HasEnoughCurrency(CountableItemType.hc, settings.HCCost))
                return false;
            return true;
        }

        /// <summary>
        /// Charges and stamps the time only for a valid message, so the cooldown restarts only
        /// after a real send.
        /// </summary>
        public void ConsumeResourcesForPushNotificationMessage(string message, DateTime time)
        {
            if (!IsPushMessageValid(message, time))
                return;
            var settings = GetClanPushNotificationSettings();
            ConsumeCurrency(CountableItemType.hc, settings.HCCost, false);
            gameState.lastPushNotificationTime = time;
        }

        /// <summary>
        /// Remaining cooldown measured against Env.serverTime; zero once it has passed or when the
        /// timeout is disabled.
        /// </summary>
        public TimeSpan GetTimeToNextPushNotification()
        {
            var settings = GetClanPushNotificationSettings();
            var nextTime = gameState.lastPushNotificationTime + TimeSpan.FromMinutes(settings.Timeout);
            if (nextTime < Env.serverTime.UtcNow || settings.Timeout <= 0)
                return TimeSpan.Zero;
            return nextTime - Env.serverTime.UtcNow;
        }
        #endregion

        #region Prizes
        /// <summary>
        /// Grants every store item of every prize, with analytics on and no event source.
        /// </summary>
        public void GivePrizeRewards(List<RewardEventBody> rewards)
        {
            foreach (var reward in rewards)
            {
                foreach (var rewardId in reward.rewardIds)
                {
                    var itemRef = reference.Get<StoreItemRef>(rewardId);
                    _storeRules.AddStoreItemGeneric(itemRef, false, true, EventSource.None);
                }
            }
        }
        #endregion

        #region Traps
        /// <summary>
        /// Traps never registered are level 0.
        /// </summary>
        public int GetTrapLevel(TrapRef trapRef)
        {
            int level = 0;
            return !gameState.trapLevels.TryGetValue(trapRef.id, out level) ? 0 : level;
        }

        /// <summary>
        /// The evolve entry is read before the level goes up, so the cost uses the current level's
        /// entry; that many traps are then removed.
        /// </summary>
        public void EvolveTrap(TrapRef trapRef)
        {
            var evolveRef = GetEvolveRef(trapRef);
            AddTrapLevel(trapRef);
            RemoveTrap(trapRef, evolveRef.Get_itemsCount());
        }

        /// <summary>
        /// Level 0 is treated as 1, and the entry is evolves[level - 1], capped at the last one.
        /// With two evolves, level 3 uses the second.
        /// </summary>
        public EvolveRef GetEvolveRef(TrapRef trapRef)
        {
            int level = GetTrapLevel(trapRef);
            if (level == 0)
                level = 1;
            var evolveId = level - 1 >= trapRef.evolves.Count ? trapRef.evolves[trapRef.evolves.Count - 1] : trapRef.evolves[level - 1];
            return reference.Get<EvolveRef>(evolveId);
        }

        /// <summary>
        /// A new trap kind starts at level 1. The level is capped at evolves.Count + 1, so two
        /// evolve steps allow level 3 at most.
        /// </summary>
        public void AddTrapLevel(TrapRef trapRef)
        {
            var id = trapRef.id;
            if (gameState.trapLevels.ContainsKey(id))
                gameState.trapLevels[id]++;
            else
                gameState.trapLevels[id] = 1;

            if (gameState.trapLevels[id] > trapRef.evolves.Count + 1)
                gameState.trapLevels[id] = trapRef.evolves.Count + 1;

            _callbackReceiver.OnTrapLevelsChanged(gameState.trapLevels);
        }

        public int GetTrapCount(TrapRef trapRef)
        {
            return gameState.Inventory.GetTrapCount(trapRef);
        }

        /// <summary>
        /// The first trap of a kind gives it level 1 before it is added.
        /// </summary>
        public void AddTrap(TrapRef trapRef, int count)
        {
            if (!gameState.trapLevels.ContainsKey(trapRef.id))
                AddTrapLevel(trapRef);
            gameState.Inventory.AddTrap(trapRef, count);
        }

        public void RemoveTrap(TrapRef trapRef, int count)
        {
            gameState.Inventory.RemoveTrap(trapRef, count);
        }
        #endregion

        #region Incentivized RateMe
        /// <summary>
        /// Pays the configured prize only when it is positive and the player has not answered yet;
        /// the prompt is marked answered either way.
        /// </summary>
        public void IncentivizedRateMe()
        {
            if (consts.prizedRateMeValue > 0 && !gameState.RatedOrDenied)
                AddCurrency(consts.prizedRateMeValue, CountableItemType.hc, EventSource.RateMe, true);
            gameState.RatedOrDenied = true;
        }
        #endregion
    }
}
