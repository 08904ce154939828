/*
 * Shows the reward for a PVP event result: weapon craft parts get their own popups, then one
 * dialog lists all items with the earned rank or score. Static state tracks whether such a dialog
 * is open and which rank reward to remove from the pending list on claim. Claiming flushes queued
 * operations to the server, closes the dialog, runs the caller's callback and asks for the next
 * pending reward dialog, so rewards appear one after another.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	public class PVPEventRewardDialog : ModalDialogContent
	{
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/PVPEventRewardDialog";

		public LabelLocalization Message;
		public EventRewards Rewards;
		public LabelLocalization Title;

		private Action _onClaimTapped;

		private static PVPEventRewardRef _placeReward;
		private static bool _isShown = false;

		public static void CreatePopupsForReward(PVPEventRewardRef rewardRef, long? rank, Action onClaimTapped, EventType eventType, bool isClanEvent = false, bool isResultDialog = true)
		{
			List<string> itemIds = rewardRef.store_item_ids.ToList();
			var items = itemIds.Select(s => Env.play.reference.Get<StoreItemRef>(s));
			var partRewards = items.Where(s => s.item is CraftPartRef && ((CraftPartRef)s.item).IsWeaponPart());
			// Only the first popup created gets the claim callback: the first part dialog if there
			// is one, otherwise the main reward dialog. Its jump to the craft store is offered only
			// outside a mission's result, whose sequence goes on when the popups are claimed.
			bool cont = true;
			foreach (var item in partRewards)
			{
				CraftPartRewardDialog.Create(item, cont && !isResultDialog, cont ? onClaimTapped : null);
				cont = false;
			}
			PVPEventRewardDialog dialog = null;

			// A rank means a place reward: it is remembered so OnClaimTapped can remove it from
			// the pending list.
			if (rank.HasValue)
			{
				_placeReward = rewardRef;
				dialog = CreateForRank(itemIds, rank.Value, cont ? onClaimTapped : null);
			}
			else
			{
				dialog = CreateForScore(itemIds, rewardRef.score, cont ? onClaimTapped : null);
			}
			// Clan events take precedence over the bracket title; any other event gets the global
			// title.
			string checkString = "LID_GLOBAL_EVENT_REWARD";
			if (isClanEvent)
			{
				checkString = "LID_CLAN_EVENT_REWARD";
			}
			else if (eventType == EventType.PVPBracketEvent)
			{
				checkString = "LID_BRACKET_EVENT_REVARD";
			}
			dialog.Title.nonLocalizedText = Strings.GetString(checkString);
		}

		private static PVPEventRewardDialog CreateForRank(IList<string> itemIds, long rank, Action onClaimTapped)
		{
			string message = Strings.GetStringFormat("LID_EARNED_RANK_DIGIT", rank);
			return Create(itemIds, message, onClaimTapped);
		}

		private static PVPEventRewardDialog CreateForScore(IList<string> itemIds, long score, Action onClaimTapped)
		{
			string message = Strings.GetStringFormat("LID_EARNED_SCORE_DIGIT", score);
			return Create(itemIds, message, onClaimTapped);
		}

		private static PVPEventRewardDialog Create(IList<string> itemIds, string message, Action onClaimTapped)
		{
			PVPEventRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as PVPEventRewardDialog;
			dialog.Message.nonLocalizedText = message;
			dialog._onClaimTapped = onClaimTapped;
			// Every item id is listed here, weapon parts included, using the large plate prefab.
			dialog.Rewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			dialog.Init();
			_isShown = true;
			return dialog;
		}

		public static bool IsPopupShown()
		{
			return _isShown;
		}

		/// <summary>
		/// Clears the shown flag after base teardown; OnDestroy also routes here, so the flag
		/// clears however the object goes away.
		/// </summary>
		public override void DestroyContent()
		{
			base.DestroyContent();
			_isShown = false;
		}

        private void OnDestroy()
        {
            DestroyContent();
        }

		public void OnClaimTapped()
		{
			if (_placeReward != null)
			{
				Env.play.RemovePVPEventRewardFromList(_placeReward.id);
			}

			DialogWait.ShowModal();
			// Closing, the callback and the next reward dialog all wait until the queue has
			// flushed, behind a blocking wait dialog.
			Env.netflow.FlushOperationsQueue(()=>
			{
				DialogWait.HideModal();
	            Destroy();
	            _onClaimTapped.InvokeEvent();
	            Env.play.TryToShowPVPEventRewardDialogs();
			});
		}
	}
}
