/*
 * A modal dialog with a message and two buttons: Create loads the prefab, sets the text and both
 * callbacks, then calls Init, and each tap handler runs its own callback before destroying the
 * dialog.
 */
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class UpgradeCompletedDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/UpgradeCompletedDialog";

        public LabelLocalization Message;

        [HideInInspector]
        public System.Action OnUpgrade;

        [HideInInspector]
        public System.Action OnContinue;

        public static UpgradeCompletedDialog Create(string message, System.Action onUpgrade, System.Action onContinue)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as UpgradeCompletedDialog;
            // Set as non-localized text, so the caller's message is shown as given.
            dialog.Message.nonLocalizedText = message;
            dialog.OnUpgrade = onUpgrade;
            dialog.OnContinue = onContinue;
            dialog.Init();
            return dialog;
        }

        public void OnUpgradeTapped()
        {
            OnUpgrade.InvokeEvent();
            Destroy();
        }

        public void OnContinueTapped()
        {
            OnContinue.InvokeEvent();
            Destroy();
        }
    }
}
