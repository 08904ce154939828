/*
 * Modal dialog that offers to cover a missing amount of TC, SC or FC by paying a given HC price.
 * Create builds it from its prefab and runs Init, which chooses the explanatory text and any
 * shortcut button and adds the HC buy button. A successful purchase destroys the dialog and
 * reports true through the close callback. Closing reports false. The PvP and base-upgrade
 * shortcuts destroy the dialog and switch screens without invoking the callback.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.UIAnimation;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class CurrencyConversionDialog : ModalDialogContent
    {
        public LabelLocalization Title;
        public LabelLocalization Title2;
        public LabelLocalization MissingValue;

        public GameObject CurrencyTC;
        public GameObject CurrencySC;
        public GameObject CurrencyFC;

        public Transform BuyButtonOffset;

        public GameObject GoToPVPButton;
        public GameObject GoToBaseUpgradeButton;

        private System.Action<bool> _onClose;
        private const string RESOURCE_PATH = "GUI/Menu/Prefabs/Store/CurrencyConversionDialog";

        public static CurrencyConversionDialog Create(CountableItemType currency, long count, long hcPrice, 
                bool findingOpponent, System.Action<bool> onClose)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as CurrencyConversionDialog;
            dialog.Init(currency, count, hcPrice, findingOpponent, onClose);
            return dialog;
        }

        /// <summary>
        /// Builds the purchase action so it can be run directly or handed to the confirmation
        /// dialog. The HC balance is checked when the action runs, not when it is built.
        /// </summary>
        private System.Action Buy(long hcPrice)
        {
            return () =>
            {
                if (Env.play.rules.HasEnoughCurrency(CountableItemType.hc, hcPrice))
                {
                    // The dialog is destroyed before the callback runs, so the callback sees it
                    // already closed.
                    Destroy();
                    _onClose(true);
                }
                else
                {
                    Env.play.ShowInsufficiencyOf(CountableItemType.hc, false);
                    // Failure is both shown to the player and broadcast, matching the cancel path
                    // of the confirmation dialog.
                    GameMessenger.Get<MessageBuyOperationFailed>().Send(); 
                }
            };
        }

        private void Init(CountableItemType currency, long count, long hcPrice, 
                          bool findingOpponent, System.Action<bool> onClose)
        {
            _onClose = onClose;
            Title.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TITLE");

            bool isBaseUpgradeMode = false;
            bool isPvPMode = false;

            if (currency == CountableItemType.tc)
            {
                // Hints are only chosen for TC. A missing amount larger than the vault's supply
                // maximum points to a vault upgrade: with a maximum of 1000, a missing 1500 picks
                // the upgrade text. Otherwise, if the player is not already finding an opponent,
                // the hint points to PvP.
                if (count > Env.supplyCollector.maxVaultForSupply)
                {
                    isBaseUpgradeMode = true;
                    Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT_TC_UPGRADE_VAULT");
                }
                else if (!findingOpponent)
                {
                    isPvPMode = true;
                    Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT_TC_GO_TO_PVP");
                }
            }

            if (!isBaseUpgradeMode && !isPvPMode)
            {
                Title2.nonLocalizedText = Strings.GetString("LID_CONVERSTION_TEXT");
            }

            // The PvP shortcut is also hidden while the tutorial keeps PvP locked, even in PvP
            // mode.
            GoToPVPButton.SetActive(isPvPMode && !TutorialProps.PvPLocked);
            GoToBaseUpgradeButton.SetActive(isBaseUpgradeMode);

            UIAnimationPresets.SetCountAndAnimate(MissingValue, count, f => UIUtil.ToShortString((long)f));

            CurrencyTC.gameObject.SetActive(currency == CountableItemType.tc);
            CurrencySC.gameObject.SetActive(currency == CountableItemType.sc);
            // Only the icon of the missing currency is shown; for any other currency type none of
            // the three is active.
            CurrencyFC.gameObject.SetActive(currency == CountableItemType.fc);

            StoreBuyButton.CreateButton(BuyButtonOffset, CountableItemType.hc, hcPrice, 0, 0, () =>
                {
                    // When confirmation is required, cancelling sends the buy-failed message and
                    // the purchase action is not run.
                    if (Env.play.NeedHcConfirmDialog(CountableItemType.hc))
                    {
                        StandardDialog.CreateOKCancel(
                            Zenmetor.Localization.Strings.GetString("LID_HC_CONFIRM_TITLE"),
                            Zenmetor.Localization.Strings.GetString("LID_HC_CONFIRM_TEXT"),
                            Buy(hcPrice),
                            () => GameMessenger.Get<MessageBuyOperationFailed>().Send());
                    }
                    else
                    {
                        Buy(hcPrice)();
                    }
                });

            // The base initialization runs last, after every field and button has been set up.
            base.Init();
        }

        public void Close()
        {
            // The callback gets false before the dialog is destroyed.
            _onClose(false);
            Destroy();
        }

        public void OnGoToPvpClicked()
        {
            Destroy();

            var screenSwitcher = Zenmetor.ContractKiller3.Utils.FindObjectOfType<ScreensManager>();
            screenSwitcher.SwitchTo<PVPLandingScreen>();
        }

        public void OnGoToBaseUpgradeClicked()
        {
            Destroy();

            var screenSwitcher = Zenmetor.ContractKiller3.Utils.FindObjectOfType<ScreensManager>();
            screenSwitcher.SwitchTo<UpgradesScreen>(s => (s as UpgradesScreen).Init(Env.play.GetEquippedBaseDescriptor()));
        }

    }
}
