using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.Localization;

namespace Services
{
	/// <summary>
	/// The player's notifications: the device's notification plugin (ANM_Wrapper) is set up once the play state is
	/// loaded, on or off as the player's setting says; and while the setting is off, the player is asked once a
	/// session to turn notifications on, for the one-time currency prize that the rules give for it
	/// (PlayRules.GetPushNotificationPrize). Once the prize is taken the question is not asked again.
	/// </summary>
	public class Notifications : Service
	{
		private bool _popupShown;

		public override void Update()
		{
			base.Update();
			if (ANM_Wrapper.Instance == null && Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				ANM_Wrapper.Init(Env.play.rules.gameState.gameSettingsData.NotificationsEnabled);
			}
		}

		public void TryShowEnableAnyNotificationsPopup()
		{
			if (_popupShown || TutorialProps.InProgress || Env.play.rules.gameState.gameSettingsData.NotificationsEnabled)
			{
				return;
			}

			int prize = Env.play.rules.GetPushNotificationPrize();
			if (prize <= 0)
			{
				return;
			}

			_popupShown = true;
			GirlStandardDialog.Create(
				Strings.GetString("LID_ENABLE_NOTIFICATIONS_TITLE"),
				Strings.GetStringFormat("LID_ENABLE_NOTIFICATIONS_TEXT", prize),
				Strings.GetString("LID_OK"), () => EnableNotifications(prize),
				Strings.GetString("LID_CANCEL"), () => { });
		}

		private void EnableNotifications(int prize)
		{
			GameSettingsData current = Env.play.rules.gameState.gameSettingsData;
			GameSettingsData settings = new GameSettingsData();
			settings.MusicEnabled = current.MusicEnabled;
			settings.SoundsEnabled = current.SoundsEnabled;
			settings.SensivityLevel = current.SensivityLevel;
			settings.BraggingEnabled = current.BraggingEnabled;
			settings.NotificationsEnabled = true;
			Env.play.SetGameSettings(settings);

			if (ANM_Wrapper.Instance != null)
			{
				ANM_Wrapper.Instance.Enable = true;
			}
			Env.play.OnPushNotificationsButtonPressed(prize, null);
		}
	}
}
