using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's settings, saved in the game state (Cmd_setGameSettings sends them to the
	/// server).
	/// </summary>
	[Serializable]
	public class GameSettingsData
	{
		public bool MusicEnabled;
		public bool SoundsEnabled;
		/// <summary>
		/// The aiming sensitivity level that MessageSensitivityChanged carries.
		/// </summary>
		public int SensivityLevel;
		public bool NotificationsEnabled;
		public bool BraggingEnabled;
	}
}
