using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Gameplay
{
	/// <summary>
	/// The result of a campaign mission: won or lost, the reward (currencies and experience) and the
	/// items dropped. Closing it goes on with the mission's finish sequence.
	/// </summary>
	public class ResultPVEDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/HUD/Prefabs/ResultPVEDialog";

		public GameObject WinTitle;
		public GameObject LoseTitle;
		public LabelLocalization SoftCurrency;
		public LabelLocalization HardCurrency;
		public LabelLocalization ThirdCurrency;
		public LabelLocalization Experience;
		public EventRewards DroppedItems;
		public GameObject DroppedItemPlatePrefab;

		private Action _onClose;

		public static ResultPVEDialog Create(bool win, RewardRef reward, List<string> droppedItems, Action onClose)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as ResultPVEDialog;
			if (dialog == null)
			{
				// Without the dialog the finish sequence must still go on.
				onClose.InvokeEvent();
				return null;
			}

			dialog.WinTitle.SetActive(win);
			dialog.LoseTitle.SetActive(!win);

			// A lost mission, or one without a reward, shows zeros.
			dialog.SoftCurrency.nonLocalizedText = (reward != null ? reward.sc : 0).ToShortString();
			dialog.HardCurrency.nonLocalizedText = (reward != null ? reward.hc : 0).ToShortString();
			dialog.ThirdCurrency.nonLocalizedText = (reward != null ? reward.tc : 0).ToShortString();
			dialog.Experience.nonLocalizedText = (reward != null ? reward.xp : 0).ToShortString();

			ResultPVPDialog.ShowDroppedItems(dialog.DroppedItems, dialog.DroppedItemPlatePrefab, droppedItems);

			dialog._onClose = onClose;
			dialog.Init();
			return dialog;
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
