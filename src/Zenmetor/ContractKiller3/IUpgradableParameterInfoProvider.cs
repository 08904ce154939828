/*
 * Extends the per-parameter info provider with everything an upgrade screen reads for one
 * upgradable thing. That includes its id, two tier values, its reference, localized names, icon,
 * bottom board category and list of upgrade refs. It also gives the requirements for the current
 * tier, watchdog items and the store item for an upgrade. Buy runs a purchase of an upgrade with a
 * chosen currency, price and conversion flag, and reports completion through finishBuy.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3{
    public interface IUpgradableParameterInfoProvider : IParameterInfoProvider{
        string Id { get; }

        int UpgradeTier { get; }
        float Tier { get; }

        IUpgradableRef Ref { get; }
        string GetLocalizedName();
        string GetCategoryName();
        string GetUpgradeScreenName();
        string GetUpgradeScreenTitle();
        string GetPowerName();
        string GetTierName();
        string GetUpgradeParameterShortName(UpgradeType parameter_type);
        string GetUpgradeIconPath();
        void ModifyUpgradeIcon(GameObject go);
        UpgradeRef GetParent(UpgradeRef upgrade);
        long GetAdditionalUpgradePower(UpgradeRef upgrade);
        BottomBoard.Category BottomBoardCategory { get; }
        List<UpgradeRef> GetRefs();
        UpgradeRequirementsRef GetUpgradeRequirementsForCurrentTier();
        WatchdogItem GetWatchdogItem(string upgradeId);
        WatchdogItem GetWatchdogItem(StoreItemRef sItem, UpgradeRef upgrade);
        string GetWatchdogItemId(StoreItemRef sItem, UpgradeRef upgrade);
        StoreItemRef GetStoreItemForUpgrade(UpgradeRef upgradeRef);
        void Buy(UpgradeRef upgrade, StoreItemRef item, CountableItemType currency, long price, bool withConversion, System.Action finishBuy);
    }
}
