namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Where the Achievements service keeps the progress of each achievement type.
	/// </summary>
	public interface IAchievementsModel
	{
		void Store(AchievementType type, string data);

		/// <summary>
		/// Null when the type has no progress yet.
		/// </summary>
		AchievementProgress GetProgress(AchievementType type);

		void Reset();
	}
}
