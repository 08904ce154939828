using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Game.Gameplay
{
	/// <summary>
	/// The result of a duel, with a real player or a walled-garden bot: won or lost, the opponent,
	/// the reward (currencies, experience, victory and arena points) and the items dropped. Closing
	/// it goes on with the duel's finish sequence.
	/// </summary>
	public class ResultPVPDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/HUD/Prefabs/ResultPVPDialog";

		public class ResultDialogData
		{
			public RewardData reward;
			public List<string> droppedItems;
			public OpponentStatsPVP opponentStats;
			/// <summary>
			/// A duel with a real player, not with a walled-garden bot.
			/// </summary>
			public bool isRealPvp;
		}

		public GameObject WinTitle;
		public GameObject LoseTitle;
		public LabelLocalization OpponentName;
		public LabelLocalization OpponentLevel;
		public LabelLocalization SoftCurrency;
		public LabelLocalization ThirdCurrency;
		public LabelLocalization Experience;
		public LabelLocalization VictoryPoints;
		public LabelLocalization ArenaPoints;
		public EventRewards DroppedItems;
		public GameObject DroppedItemPlatePrefab;

		private Action _onClose;

		public static ResultPVPDialog CreateFromDuel(ResultDialogData data, Action onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultPVPDialog;
			if (dialog == null)
			{
				// Without the dialog the finish sequence must still go on.
				onClose.InvokeEvent();
				return null;
			}

			RewardData reward = data.reward;
			bool win = reward != null && reward.Win;
			dialog.WinTitle.SetActive(win);
			dialog.LoseTitle.SetActive(!win);

			OpponentStatsPVP opponent = data.opponentStats;
			dialog.OpponentName.nonLocalizedText = opponent != null ? opponent.name : string.Empty;
			dialog.OpponentLevel.nonLocalizedText = opponent != null ? opponent.level.ToString() : string.Empty;

			if (reward != null)
			{
				dialog.SoftCurrency.nonLocalizedText = reward.SoftCurrency.ToShortString();
				dialog.ThirdCurrency.nonLocalizedText = (reward.ThirdCurrency + reward.ThirdCurrencyVault + reward.ThirdCurrencySupply).ToShortString();
				dialog.Experience.nonLocalizedText = reward.Experience.ToShortString();
				dialog.VictoryPoints.nonLocalizedText = reward.VictoryPoints.ToString();
				dialog.ArenaPoints.nonLocalizedText = reward.AP.ToString();
			}

			// Arena points count only in duels with real players.
			dialog.ArenaPoints.gameObject.SetActive(data.isRealPvp);

			ShowDroppedItems(dialog.DroppedItems, dialog.DroppedItemPlatePrefab, data.droppedItems);

			dialog._onClose = onClose;
			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// Lays out the dropped store items (up to three); without any the block is hidden.
		/// </summary>
		internal static void ShowDroppedItems(EventRewards rewards, GameObject platePrefab, List<string> droppedItems)
		{
			if (rewards == null)
			{
				return;
			}

			bool any = droppedItems != null && droppedItems.Count > 0;
			rewards.gameObject.SetActive(any);
			if (any)
			{
				rewards.Init(droppedItems, false, platePrefab);
			}
		}

		public void OnContinue()
		{
			Action onClose = _onClose;
			_onClose = null;
			Destroy();
			onClose.InvokeEvent();
		}
	}
}
