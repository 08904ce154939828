/*
 * A modal dialog shown for a spending goal: Create sets the message from the goal, builds reward
 * plates for the store item ids from the large plate prefab, and calls Init. Claiming closes the
 * dialog and may open the store on the rewarded weapon.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class VIPEventRewardDialog : ModalDialogContent
    {
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/VIPEventRewardDialog";
        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/VIPEventRewardPartPlateLarge";

        public LabelLocalization Message;
        public EventRewards RewardForRank;

        private List<string> _storeItemIds;
        private bool _shouldRedirect;

        public static VIPEventRewardDialog Create(long hcGoal, List<string> storeItemIds, bool shouldRedirect)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as VIPEventRewardDialog;
            dialog._storeItemIds = storeItemIds;
            dialog._shouldRedirect = shouldRedirect;

            dialog.Message.nonLocalizedText = Strings.GetStringFormat("LID_YOU_SPENT_DIGIT", hcGoal);
            dialog.RewardForRank.Init(storeItemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);

            dialog.Init();
            return dialog;
        }

        public void OnClaimTapped()
        {
            Destroy();

            // Redirection needs exactly one reward, that reward a weapon, shouldRedirect set and
            // mystery box mode off; in every other case claiming only closes the dialog.
            if (_storeItemIds.Count == 1)
            {
                var storeItem = Env.play.reference.Get<Model.StoreItemRef>(_storeItemIds[0]);
                var weapon = storeItem.item as Model.PlayerWeaponRef;
                if (weapon != null && _shouldRedirect)
                {
                    var category = Env.play.GetStoreCategoryForWeaponType(weapon.Get_type());
                    if (!CustomAndroidUtils.isMysteryBoxActive)
                    {
                        // Passes two callbacks to the screen switch: one sets the weapon type's
                        // store category as default, the other selects the weapon on the store
                        // screen.
                        ScreensManager.Instance.SwitchTo<StoreScreen>(screen => StoreScreen.SetupAsDefault(category.id),
                                                                      screen => (screen as StoreScreen).Select(weapon.id));
                    }
                }
            }

        }
    }
}
