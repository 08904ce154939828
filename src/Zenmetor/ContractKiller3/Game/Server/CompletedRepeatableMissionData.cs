using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A completed repeatable mission: it unlocks again reset_timer seconds after CompletionTime.
	/// </summary>
	[Serializable]
	public class CompletedRepeatableMissionData : CompletedMissionData
	{
		/// <summary>
		/// UTC; unlocking a missions set early moves it back.
		/// </summary>
		public DateTime CompletionTime;

		public CompletedRepeatableMissionData(string id, DateTime completionTime) : base(id)
		{
			CompletionTime = completionTime;
		}

		/// <summary>
		/// For JSONCodec, which fills the fields after.
		/// </summary>
		protected CompletedRepeatableMissionData()
		{
		}
	}
}
