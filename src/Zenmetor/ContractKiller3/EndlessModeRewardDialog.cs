/*
 * Shows the rewards earned for an endless-mode score. CreatePopupsForReward opens one
 * CraftPartRewardDialog per weapon-part reward, then a summary dialog listing every reward item.
 * The claim callback goes only to the first dialog created, so it is handed out once. Claiming on
 * the summary flushes queued network operations before its callback fires.
 */
using System;
using System.Linq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EndlessModeRewardDialog : ModalDialogContent
    {
        public LabelLocalization Message;
        public EventRewards Rewards;
        public LabelLocalization Title;

        private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/EndlessModeRewardPlateLarge";
        private const string RESOURCE_PATH = "GUI/Common/Prefabs/EndlessModeRewardDialog";
        private Action _onClaimTapped;

        public static void CreatePopupsForReward(ScoreRewardRef rewardRef, Action onClaimTapped)
        {
            // Item ids are resolved through reference.Get. Only weapon craft parts get their own
            // popup, while the summary still lists every id.
            var items = rewardRef.storeItems
                .Select(s => Env.play.reference.Get<StoreItemRef>(s))
                .Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart());
            
            // Stays true until the first popup takes the callback. When there are no weapon parts,
            // the summary dialog receives it.
            bool openActionWasNotSet = true;
            foreach (var storeItem in items)
            {
                CraftPartRewardDialog.Create(storeItem, false, openActionWasNotSet ? onClaimTapped : null);
                openActionWasNotSet = false;
            }

            var dialog = CreateForScore(rewardRef.storeItems, rewardRef.score, openActionWasNotSet ? onClaimTapped : null);
            dialog.Title.nonLocalizedText = Strings.GetString("LID_ENDLESS_MODE_REWARD");
        }
        
        private static EndlessModeRewardDialog CreateForScore(System.Collections.Generic.IList<string> itemIds,
            long score, Action onClaimTapped)
        {
            var story = Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", score);
            return Create(itemIds, story, onClaimTapped);
        }

        private static EndlessModeRewardDialog Create(System.Collections.Generic.IList<string> itemIds, string message,
            Action onClaimTapped)
        {
            var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as EndlessModeRewardDialog;
            dialog.Message.nonLocalizedText = message;
            dialog._onClaimTapped = onClaimTapped;
            dialog.Rewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
            dialog.Init();
            return dialog;
        }

        /// <summary>
        /// Unity's OnDestroy also routes through DestroyContent.
        /// </summary>
        private void OnDestroy()
        {
            DestroyContent();
        }

        public void OnClaimTapped()
        {
            // The wait modal is shown while the queue flushes. The dialog is only hidden until the
            // flush callback destroys it and runs the claim callback.
            DialogWait.ShowModal();
            Hide();
            Env.netflow.FlushOperationsQueue(() =>
            {
                DialogWait.HideModal();
                Destroy();
                _onClaimTapped.InvokeEvent();
            });
        }
    }
}
