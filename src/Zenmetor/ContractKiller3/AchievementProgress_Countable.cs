using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The progress of a countable achievement: the events of every flush added up (a flush reports
	/// how many of the type it had). The achievement's parameter is the count to reach.
	/// </summary>
	[Serializable]
	public class AchievementProgress_Countable : AchievementProgress
	{
		public int _count;

		public override void Update(string data)
		{
			_count += int.Parse(data);
		}

		public override float GetPercentage(string achievementParameter)
		{
			return 100f * _count / int.Parse(achievementParameter);
		}
	}
}
