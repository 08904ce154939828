using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Game settings (music, sounds, aiming sensitivity, notifications, bragging) and the support
	/// chat, reached from the top board's settings button on the landing screen.
	/// </summary>
	public class SettingsScreen : BaseScreen
	{
		public SettingsSelectors SettingsSelectors;

		public override string TopPanelTitle
		{
			get { return "LID_SETTINGS_SCREEN_TITLE"; }
		}

		public override BottomBoard.Category BottomBoardCategory
		{
			get { return BottomBoard.Category.None; }
		}

		protected override void OnActivate()
		{
			SettingsSelectors.Init(Env.play.rules.gameState.gameSettingsData);
		}

		public void OnSupportTapped()
		{
			Env.helpShift.Launch();
		}
	}
}
