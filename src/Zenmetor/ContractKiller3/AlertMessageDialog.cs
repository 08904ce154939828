using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A global announcement: a title, the message and, when asked, the time left until the
	/// announced event ends. The picture at iconUrl is not fetched: this build has no network.
	/// </summary>
	public class AlertMessageDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/AlertMessageDialog";

		public LabelLocalization Title;
		public LabelLocalization Message;
		public GameObject TimerBlock;
		public LabelLocalization TimerLabel;

		private DateTime _endDateUtc;
		private bool _showTimer;
		private readonly DoRarely _timerDoRarely = new DoRarely();

		public static AlertMessageDialog Create(string title, string message, string iconUrl, DateTime endDateUtc, bool showTimer)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as AlertMessageDialog;
			if (dialog == null)
			{
				return null;
			}

			dialog.Title.nonLocalizedText = title;
			dialog.Message.nonLocalizedText = message;
			dialog._endDateUtc = endDateUtc;
			dialog._showTimer = showTimer;
			if (dialog.TimerBlock != null)
			{
				dialog.TimerBlock.SetActive(showTimer);
			}
			dialog.UpdateTimer();

			dialog.Init();
			return dialog;
		}

		public void OnClose()
		{
			Destroy();
		}

		private void Update()
		{
			if (_showTimer && _timerDoRarely.DoEvery(1))
			{
				UpdateTimer();
			}
		}

		private void UpdateTimer()
		{
			if (!_showTimer || TimerLabel == null)
			{
				return;
			}

			TimeSpan left = _endDateUtc - Env.serverTime.UtcNow;
			if (left < TimeSpan.Zero)
			{
				left = TimeSpan.Zero;
			}
			TimerLabel.nonLocalizedText = string.Format("{0:D2}:{1:D2}:{2:D2}", left.Days * 24 + left.Hours, left.Minutes, left.Seconds);
		}
	}
}
