/*
 * A modal dialog built from a prefab, with the scale animation turned off. It closes when Continue
 * is pressed. Every frame it also checks the global Env.isVIPText flag; when the flag is set, the
 * dialog closes itself and clears the flag.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 {
    public class VIPEventDetailsDialog : ModalDialogContent
    {
        const string RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventDetailsDialog";

        public static VIPEventDetailsDialog Create()
        {
            VIPEventDetailsDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventDetailsDialog;
            dialog.Init();

            return dialog;
        }

        public override bool IsScaleAnimationEnabled()
        {
            return false;
        }

        public void OnContinue()
        {
            Destroy();
        }

        void Update()
        {
            if (Env.isVIPText)
            {
                OnContinue();
                Env.isVIPText = false;
            }
        }
    }
}
