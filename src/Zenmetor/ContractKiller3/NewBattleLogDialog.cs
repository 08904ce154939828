using System.Collections.Generic;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Tells the player that their base was attacked (or challenged) since they last looked: how
	/// many defences and challenges are unread. Its button opens the social screen on the log.
	/// </summary>
	public class NewBattleLogDialog : ModalDialogContent
	{
		private const string RESOURCE_PATH = "GUI/Menu/Prefabs/NewBattleLogDialog";
		private const string CLAN_WARS_DEFENDER_MAIL_SUBJECT = "ClanWars_Defender";

		public LabelLocalization AttacksCount;
		public LabelLocalization ChallengesCount;

		private int _battleLogCount;
		private int _challengeLogCount;

		public static NewBattleLogDialog Create(IEnumerable<MailMessage> messages)
		{
			var dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as NewBattleLogDialog;
			if (dialog == null)
			{
				return null;
			}

			if (messages != null)
			{
				foreach (MailMessage message in messages)
				{
					if (message.isRead)
					{
						continue;
					}
					if (message.subject == Consts.DEFENSE_MAIL_SUBJECT || message.subject == CLAN_WARS_DEFENDER_MAIL_SUBJECT)
					{
						dialog._battleLogCount++;
					}
					else if (message.subject == Consts.CHALLENGE_DEFENDER_MAIL_SUBJECT)
					{
						dialog._challengeLogCount++;
					}
				}
			}

			dialog.AttacksCount.nonLocalizedText = dialog._battleLogCount.ToString();
			dialog.ChallengesCount.nonLocalizedText = dialog._challengeLogCount.ToString();

			dialog.Init();
			return dialog;
		}

		/// <summary>
		/// The Button of the prefab.
		/// </summary>
		public void OnShowLog()
		{
			Destroy();
			int battleLogCount = _battleLogCount;
			int challengeLogCount = _challengeLogCount;
			if (ScreensManager.Exists())
			{
				ScreensManager.Instance.SwitchTo<SocialScreen>(s => (s as SocialScreen).Init(battleLogCount, challengeLogCount));
			}
		}

		private void Update()
		{
			// The back key asks for the log (BackKeyManager); the request is used once.
			if (Env.isBattleLog)
			{
				Env.isBattleLog = false;
				OnShowLog();
			}
		}
	}
}
