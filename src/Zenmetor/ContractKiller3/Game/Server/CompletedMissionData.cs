using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A mission the player has completed (PlayerData.CompletedMissions_02). Repeatable missions
	/// are kept as CompletedRepeatableMissionData, which also records when.
	/// </summary>
	[Serializable]
	public class CompletedMissionData
	{
		public string Id;

		public CompletedMissionData(string id)
		{
			Id = id;
		}

		/// <summary>
		/// For JSONCodec, which fills the fields after.
		/// </summary>
		protected CompletedMissionData()
		{
		}
	}
}
