/*
 * Presents clan war season rewards. One CraftPartRewardDialog is created for each weapon craft
 * part, followed by a summary dialog that lists every item with a message that includes the
 * player's rank. Static fields hold the reward being claimed and whether a summary is open, which
 * IsPopupShown reports. Claiming removes the reward from the pending list and flushes the network
 * queue behind a wait indicator. It then closes the dialog, runs the callback and tries to show
 * the next reward dialog.
 */
using UnityEngine;
using System;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;


namespace Zenmetor.ContractKiller3
{
	public class ClanWarsSeasonRewardDialog : ModalDialogContent
	{
		private const string PLATE_RESOURCE_PATH = "GUI/Menu/Prefabs/PVPEventRewardPlateLarge";
		private const string RESOURCE_PATH = "GUI/Common/Prefabs/ClanWarsSeasonRewardDialog";
		
		public LabelLocalization Message;
		public EventRewards Rewards;
		public LabelLocalization Title;
		private Action _onClaimTapped;
		
		private static ClanWarSeasonRewardRef _placeReward;
		private static bool _isShown;
		
		
		public static void CreatePopupsForReward(ClanWarSeasonRewardRef rewardRef, long rank, Action onClaimTapped)
		{
			var rewardItems = rewardRef.store_item_ids.ToList();
			// Only store items whose item is a weapon craft part get their own dialog; this query
			// is evaluated in the foreach below.
			var storeItems = rewardItems.Select(s => Env.play.reference.Get<StoreItemRef>(s)).Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart());
			bool first = true;
			foreach (var storeItem in storeItems) {
				// The claim callback goes to the first part dialog and also to the summary dialog
				// created below.
				CraftPartRewardDialog.Create(storeItem, first, first ? onClaimTapped : null);
				first = false;
			}
			
			// Static, so each new summary replaces the reward that OnClaimTapped will remove.
			_placeReward = rewardRef;
			string text = Strings.GetStringFormat("LID_CLANWARS_SEASON_REWARD_MESSAGE", rank);
			var dlg = Create(rewardItems, text, onClaimTapped);
			string title = "LID_CLANWARS_SEASON_REWARD_TITLE";
			dlg.Title.nonLocalizedText = Strings.GetString(title);
		}
		
		private static ClanWarsSeasonRewardDialog Create(System.Collections.Generic.IList<string> itemIds, string message, Action onClaimTapped)
		{
			ClanWarsSeasonRewardDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ClanWarsSeasonRewardDialog;
			dialog.Message.nonLocalizedText = message;
			dialog._onClaimTapped = onClaimTapped;
			dialog.Rewards.Init(itemIds, false, Utils.Load(PLATE_RESOURCE_PATH) as GameObject);
			dialog.Init();
			_isShown = true;
			
			return dialog;
		}
		
		public static bool IsPopupShown()
		{
			return _isShown;
		}
		
		public override void DestroyContent()
		{
			base.DestroyContent();	
			_isShown = false;
		}
		
		/// <summary>
		/// Routing Unity's OnDestroy here clears _isShown however the object is destroyed, which
		/// also runs the base teardown again.
		/// </summary>
		private void OnDestroy()
		{
			DestroyContent();
		}
		
		public void OnClaimTapped()
		{
			if(_placeReward != null)
			{
				Env.play.RemoveClanWarsSeasonRewardFromList(_placeReward.id);
			}
			
			DialogWait.ShowModal();
			// Closing, the callback and the next reward check wait until the queued operations
			// have flushed.
			Env.netflow.FlushOperationsQueue(() => {
				DialogWait.HideModal();
				Destroy();
				LangUtils.InvokeEvent(_onClaimTapped);
				Env.play.TryToShowClanWarsRewardDialog();
			});
		}
	}
}
