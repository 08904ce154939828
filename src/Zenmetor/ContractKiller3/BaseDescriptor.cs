/*
 * Describes a player base built from a unit set reference plus a list of applied base upgrades,
 * and answers the upgrade screen's questions about it. Parameter values are computed on demand:
 * GetValue folds the applied upgrades into one aggregate BaseUpgradeRef and adds a tier-dependent
 * initial value, and health also adds a player level's health. The tier is itself a parameter
 * computed this way, and initial values, base info and requirements all depend on it, so a tier
 * upgrade shifts all of them. Buying goes through the play environment and, for instant purchases,
 * appends the upgrade and may open a dialog of changed economy values.
 */
using System.Collections.Generic;
using System.Linq;

using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
    public class BaseDescriptor : IParameterInfoProvider, IUpgradableParameterInfoProvider
    {
        protected string _roomSetId;
        protected long _power;
        private BaseUnitSetRef _ref;
        /// <summary>
        /// Kept by reference, so AddUpgrade also appends to the list the caller passed in.
        /// </summary>
        private List<BaseUpgradeRef> _upgrades;
        private PlayerLevelRef _playerLevelRef;
        private Dictionary<UpgradeType, BaseInitialParameterRef> _initialParameters;
        /// <summary>
        /// Lazily filled by GetRefs and never rebuilt afterwards.
        /// </summary>
        private List<UpgradeRef> _allUpgrades = null;
        
        //this constructor should be used only by derived class
        public BaseDescriptor() {}

        /// <summary>
        /// Power is summed once here, as the unit set power plus each upgrade's power; for example,
        /// 1000 + 200 + 50 gives 1250. Later AddUpgrade calls do not change it.
        /// </summary>
        public BaseDescriptor(string roomSetId, string unitSetId, List<BaseUpgradeRef> upgrades)
        {
            var refs = Env.play.reference;
            _ref = refs.Get<BaseUnitSetRef>(unitSetId);
            _upgrades = upgrades;
            _roomSetId = roomSetId;
            _playerLevelRef = null;
            _power = _ref.power;
            foreach (var u in upgrades)
            {
                _power += u.power;
            }
            // ToDictionary throws if two initial parameter refs share a parameter_id, so each
            // parameter may have at most one initial ref.
            _initialParameters = refs.GetAll<BaseInitialParameterRef>().ToDictionary((BaseInitialParameterRef p) => { return p.parameter_id; },
                 (BaseInitialParameterRef p) => { return p; });
        }

        /// <summary>
        /// Picks the PlayerLevelRef with the highest level_index not above playerLever; with levels
        /// 1, 2, 3 and 5 and playerLever 4, it picks 3. If none qualifies, _playerLevelRef stays
        /// null and health falls back to the rules' player level.
        /// </summary>
        public BaseDescriptor(string roomSetId, string unitSetId, List<BaseUpgradeRef> upgrades, int playerLever)
            : this(roomSetId, unitSetId, upgrades)
        {
            var refs = Env.play.reference;
            var levels = refs.GetAll<PlayerLevelRef>().FindAll(l => l.level_index <= playerLever);
            for (int i = 0; i < levels.Count; i++)
            {
                var l = levels[i];
                if (_playerLevelRef == null || l.level_index > _playerLevelRef.level_index)
                    _playerLevelRef = l;
            }
        }

        public virtual int ai_level { get { return (int)GetValue(UpgradeType.base_parameter_ai_level); } }
        public virtual int sentry_gun_level { get { return (int)GetValue(UpgradeType.base_parameter_sentry_gun_level); } }
        public virtual float player_health { get { return (float)GetValue(UpgradeType.base_parameter_player_health); } }
        public long power { get {return _power;} }
        public double tc_generation_per_hour { get { return GetValue(UpgradeType.base_parameter_tc_generation_per_hour); } }
        public double steal_cap { get { return GetValue(UpgradeType.base_parameter_steal_cap); } }
        public double supply_cap { get { return GetValue(UpgradeType.base_parameter_supply_cap); } }
        public double vault_cap { get { return GetValue(UpgradeType.base_parameter_vault_cap); } }
        public float steal_from_supply { get { return GetBaseInfoRef().steal_from_supply; } }
        public float steal_from_vault { get { return GetBaseInfoRef().steal_from_vault; } }
        
        public string Id
        {
            get { return _ref.id; }
        }

        public IUpgradableRef Ref
        {
            get { return _ref; }
        }

        /// <summary>
        /// Virtual so a subclass can return a stored tier. Here it is 1 plus the aggregated tier
        /// upgrades, and UpgradeTier truncates it to an int.
        /// </summary>
        public virtual float Tier
        {
            get { return (float)GetValue(UpgradeType.base_parameter_tier); }
        }

        public int UpgradeTier
        {
            get { return (int)this.Tier; }
        }

        public BottomBoard.Category BottomBoardCategory
        {
            get { return BottomBoard.Category.None; }
        }

        public string GetLocalizedName()
        {
            return Strings.GetString(GetBaseInfoRef().lid);
        }

        public string GetCategoryName()
        {
            return string.Empty;
        }

        public string GetUpgradeScreenName()
        {
            return Strings.GetString("LID_UPGRADE_BASE");
        }

        public string GetPowerName()
        {
             return Strings.GetString("LID_BASE_POWER");
        }

        public string GetTierName()
        {
            return Strings.GetStringFormat("LID_TIER", UpgradeTier);
        }

        public string GetUpgradeScreenTitle()
        {
            return Strings.GetString("LID_UPGRADES_SCREEN_TITLE");
        }

        /// <summary>
        /// The purchase is always sent to the play environment, but the upgrade is applied locally
        /// only when the store item has no timer or is paid with hc; other purchases are not added
        /// here.
        /// </summary>
        public void Buy(UpgradeRef upgrade, StoreItemRef sItem, CountableItemType currency, long price, bool withConversion, System.Action finishBuyProcedure)
        {
            Env.play.BuyBaseUpgrade(sItem, currency, price, withConversion, finishBuyProcedure);
            if (sItem.Get_timer() <= 0f || currency == CountableItemType.hc)
            {
                var upgrRef = Env.play.reference.Get<BaseUpgradeRef>(upgrade.id);
                this.AddUpgrade(upgrRef);
                this.TryShowEndUpgradedScreen(upgrRef);
            }
        }

        public string GetUpgradeIconPath()
        {
            return GetBaseInfoRef().upgradeIconPath;
        }

        public void ModifyUpgradeIcon(UnityEngine.GameObject go)
        {
        }

        public string GetUpgradeParameterShortName(UpgradeType parameter_type)
        {
            // For example, base_parameter_vault_cap becomes vault_cap.
            return parameter_type.ToString().Replace("base_parameter_", string.Empty);
        }

        public UpgradeRef GetParent(UpgradeRef upgradeRef)
        {
            // Expects a BaseUpgradeRef, and the parent is resolved by that ref.
            return (upgradeRef as BaseUpgradeRef).GetBaseUpgradeParent();
        }

        /// <summary>
        /// Returns the power this step adds over its parent; for example, 500 with a parent of 300
        /// gives 200. With no parent, the full power counts.
        /// </summary>
        public long GetAdditionalUpgradePower(UpgradeRef upgrade)
        {
            long ret = upgrade.power;
            var p = GetParent(upgrade);
            if (p != null)
                ret -= p.power;
            return ret;
        }

        public StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef)
        {
            return GetStoreItemForUpgrade(upgradeRef.id);
        }

        public WatchdogItem GetWatchdogItem(string upgradeId)
        {
            var sItem = GetStoreItemForUpgrade(upgradeId);
            return GetWatchdogItem(sItem, null);
        }

        public WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgradeRef)
        {
            return Env.watchdog.GetItem(GetWatchdogItemId(sItem, upgradeRef));
        }

        public string GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgradeRef)
        {
            // The id depends only on the store item; upgradeRef is not used.
            return sItem.id;
        }

        /// <summary>
        /// Built once from the base upgrade refs whose upgradable_item_id matches this unit set's
        /// id, sorted by order; later changes to the reference data are not picked up.
        /// </summary>
        public List<UpgradeRef> GetRefs()
        {
            if (_allUpgrades == null)
            {
                _allUpgrades = Env.play.reference.GetAll<BaseUpgradeRef>()
                    .FindAll(r => r.upgradable_item_id.Equals(Id))
                    .Cast<UpgradeRef>()
                    .ToList();
                _allUpgrades = _allUpgrades.OrderBy(u => u.order).ToList();
            }
            return _allUpgrades;
        }

        public UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier()
        {
            // First throws if no upgrade ref has the current tier.
            UpgradeRef uRef = GetRefs().Where(r => r.tier == UpgradeTier).First();
            return uRef.GetUpgradeRequirements();
        }

        public double GetValue(UpgradeType parameter_type)
        {
            // Each call rebuilds the aggregate from all applied upgrades, so values added through
            // AddUpgrade show up immediately.
            return GetValue(parameter_type, GetUpgrades(parameter_type));
        }

        public string GetTitleLocalizedName(UpgradeType parameter_type)
        {
            return GetLocalizedName(parameter_type);
        }

        public string GetLocalizedName(UpgradeType parameter_type)
        {
            var parameter = Env.play.reference.Get<BaseParameterRef>(parameter_type.ToString());
            return (parameter == null) ? string.Empty : Strings.GetString(parameter.lid);
        }

        public bool IsInfinityParameter(UpgradeType parameter_type)
        {
            return false;
        }

        public string RoomSetId
        {
            get { return _roomSetId; }
        }

        public string GetIconPath()
        {
            return GetBaseInfoRef().iconPath;
        }

        public void AddUpgrade(BaseUpgradeRef upgrade)
        {
            _upgrades.Add(upgrade);
        }

        /// <summary>
        /// Only economy upgrades open the dialog. Each extra parameter except steal_cap is compared
        /// with the same parameter on the parent, counting 0 if it is absent. Changed ones are
        /// listed with the initial value added and truncated to long; for example, initial 100,
        /// parent 30 and new 50 show 130 to 150. No dialog opens when nothing changed.
        /// </summary>
        public void TryShowEndUpgradedScreen(BaseUpgradeRef upgrRef)
        {
            if (upgrRef.parameter_id == UpgradeType.base_parameter_economy)
            {
                UpgradeRef parent = GetParent(upgrRef);
                List<UpgradeCompletedWideDialog.UpgradedParameter> pars = new List<UpgradeCompletedWideDialog.UpgradedParameter>();
                foreach (UpgradeRef.AdditionalUpgradeParameter addi in upgrRef.upgradeParameters)
                {
                    if (addi.a_parameter_id != UpgradeType.base_parameter_steal_cap)
                    {
                        double curr = addi.a_parameter_value;
                        double last = 0;
                        if (parent != null)
                        {
                            // Find returns null if the parent lacks this parameter, which then
                            // counts as 0.
                            var parentParam = parent.upgradeParameters.Find(p => p.a_parameter_id == addi.a_parameter_id);
                            if (parentParam != null)
                                last += parentParam.a_parameter_value;
                        }
                        if (curr != last)
                        {
                            double pnInitValue = GetInitialValue(addi.a_parameter_id);
                            var pn = new UpgradeCompletedWideDialog.UpgradedParameter();
                            pn.p_name = GetLocalizedName(addi.a_parameter_id);
                            pn.p_val_curr = (long)(pnInitValue + curr);
                            pn.p_val_last = (long)(pnInitValue + last);
                            pars.Add(pn);
                        }
                    }
                }
                if (pars.Count > 0)
                    UpgradeCompletedWideDialog.Create(pars);
            }
        }

        public StoreItemRef GetStoreItemForUpgrade(string upgrade_id)
        {
            return Env.play.rules.GetStoreItemOf(upgrade_id);
        }

        public static string GetUpgradeIconPath(int tier)
        {
            return GetBaseInfoRef(tier).upgradeIconPath;
        }

        private static BaseInfoRef GetBaseInfoRef(int tier)
        {
            // List.Find returns null when no BaseInfoRef has this tier.
            return Env.play.reference.GetAll<BaseInfoRef>().Find(b => b.tier == tier);
        }

        BaseInfoRef GetBaseInfoRef()
        {
            return GetBaseInfoRef(this.UpgradeTier);
        }
        
        /// <summary>
        /// The aggregate's parameter_value is added only when its parameter_id matches the
        /// requested parameter.
        /// </summary>
        private double GetValue(UpgradeType parameter_type, BaseUpgradeRef upgradeRef)
        {
            double value = GetInitialValue(parameter_type);
            if (upgradeRef.parameter_id == parameter_type)
            {
                value += upgradeRef.parameter_value;
            }
            return value;
        }

        private double GetInitialValue(UpgradeType parameter_type)
        {
            // Tier must return early: the lookup below reads UpgradeTier, which calls GetValue for
            // the tier and would come back here without end.
            if (parameter_type == UpgradeType.base_parameter_tier)
                return 1;

            double value = 0;
            BaseInitialParameterRef initial;
            if (_initialParameters.TryGetValue(parameter_type, out initial))
            {
                value += initial.GetValueForTier(this.UpgradeTier);
            }
            switch (parameter_type)
            {
                case UpgradeType.base_parameter_player_health:
                    // Health adds the chosen player level's health, or the health of the rules'
                    // current player level when none was chosen.
                    return value + (_playerLevelRef != null ? _playerLevelRef.level_health : Env.play.rules.GetPlayerLevelRef().level_health);
                case UpgradeType.base_parameter_ai_level:
                case UpgradeType.base_parameter_sentry_gun_level:
                default:
                    return value;
            }
        }

        /// <summary>
        /// A fresh aggregate is built on every call. parent_levels_count starts at -1 and is
        /// clamped to 0 if it is still negative after the loop, as with an empty upgrade list.
        /// </summary>
        private BaseUpgradeRef GetUpgrades(UpgradeType parameter_type)
        {
            var u = new BaseUpgradeRef();
            u.parameter_id = parameter_type;
            u.parent_levels_count = -1;
            foreach (var upgrade in _upgrades)
            {
                u.Add(upgrade);
            }
            if (u.parent_levels_count < 0)
            {
                u.parent_levels_count = 0;
            }
            return u;
        }
    }
}
