using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The progress of an integer achievement (a level): the highest value reported. The
	/// achievement's parameter is the value to reach.
	/// </summary>
	[Serializable]
	public class AchievementProgress_Integer : AchievementProgress
	{
		public int _value;

		public override void Update(string data)
		{
			_value = Math.Max(_value, int.Parse(data));
		}

		public override float GetPercentage(string achievementParameter)
		{
			return 100f * _value / int.Parse(achievementParameter);
		}
	}
}
