/*
 * Drives the plate that offers the next base tier upgrade, switching between a locked view and a
 * purchasable view. Awake registers the plate as the receiver of its required PanelBuyButtons, so
 * Init must run after Awake. Init picks the view from the rules' lock check, fills the localized
 * texts and icon, and hands the store item to the buy buttons. Refresh re-runs Init with the
 * stored screen and upgrade. A buy press goes through Env.play.TryToBuy, and its completion
 * callback passes the result back to the screen's Buy.
 */
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    [RequireComponent(typeof (PanelBuyButtons))]
    public class BaseTierUpgradePlate: MonoBehaviour, ButtonBuy.IReceiver {
        public GameObject AvailableGroup;
        public GameObject LockedGroup;
        public LabelLocalization AvailableTitle;
        public Transform IconOffset;
        public LabelLocalization LockedTitle;
        public LabelLocalization LockedInfo;

        private PanelBuyButtons _buyButtons;
        private UpgradesScreen _screen;
        private UpgradeRef _upgradeRef;
        private UpgradesIcon _icon;

        protected float _maxValue;

        void Awake()
        {
            _buyButtons = GetComponent<PanelBuyButtons>();
            _buyButtons.Init(this);
        }

        /// <summary>
        /// With a null upgrade, only the buy buttons are hidden and the two groups keep their last
        /// state. Otherwise the locked view shows the next tier's number and icon. For example,
        /// tier 2 gives titles formatted with 3 and 2 and the tier 3 icon path. The available view
        /// feeds the matching store item and its watchdog id to the buy buttons.
        /// </summary>
        public void Init(UpgradesScreen screen, UpgradeRef upgrade = null)
        {
            _upgradeRef = upgrade;
            _screen = screen;
            if (upgrade == null)
            {
                _buyButtons.HideInstant();
            }
            else
            {
                _buyButtons.Show();
                if ((Env.play.rules.IsUpgradeLocked(screen.infoProvider.Id, upgrade.id)))
                {
                    // Show locked state
                    AvailableGroup.gameObject.SetActive(false);
                    LockedGroup.gameObject.SetActive(true);
                    LockedTitle.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_BASE_TIER", upgrade.tier + 1);
                    LockedInfo.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_REQUIRES_ALL_UPGRADES", upgrade.tier);
                    InitIcon(BaseDescriptor.GetUpgradeIconPath(upgrade.tier + 1));
                }
                else
                {
                    // Show Available State
                    AvailableGroup.gameObject.SetActive(true);
                    LockedGroup.gameObject.SetActive(false);
                    AvailableTitle.nonLocalizedText = Zenmetor.Localization.Strings.GetStringFormat("LID_TIER_BASE_ALL_STATS_INCREASED", upgrade.tier + 1);
                    StoreItemRef storeItem = screen.infoProvider.GetStoreItemForUpgrade(_upgradeRef);
                    _buyButtons.UpdateItem(storeItem, screen.infoProvider.GetWatchdogItemId(storeItem, (UpgradeRef)_upgradeRef));
                    // A null path destroys any icon left from the locked view and creates none.
                    InitIcon(null);
                }
            }
        }

        public void Refresh()
        {
            Init(_screen, _upgradeRef);
        }

        public void OnBuyButtonPressed(CountableItemType currency, long price)
        {
            // The lambda runs once the purchase attempt completes and forwards its four results to
            // the screen together with this upgrade.
            Env.play.TryToBuy(_upgradeRef, _screen.infoProvider.Ref as EntityRef, Env.play.rules.GetStoreItemOf(_upgradeRef.id), currency, price, true,
                (i, c, p, w) => _screen.Buy(_upgradeRef, i, c, p, w));
        }

        /// <summary>
        /// Each call destroys the previous icon before loading a new one, so at most one instance
        /// sits under IconOffset.
        /// </summary>
        private void InitIcon(string path)
        {
            if (_icon != null)
            {
                Destroy(_icon.gameObject);
            }
            if (!string.IsNullOrEmpty(path))
            {
                _icon = Utils.LoadAndInstantiate(path).GetComponent<UpgradesIcon>();
                _icon.ToggleArrows(false);
                Utils.PlaceUnder(_icon.gameObject, IconOffset);
            }
        }
    }
}
