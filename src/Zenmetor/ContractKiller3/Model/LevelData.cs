namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A player level worked out from experience: the level index and the progress towards the
	/// next level, in billionths.
	/// </summary>
	public class LevelData
	{
		public int level;

		public int levelPercent;

		public LevelData(int level, int levelPercent)
		{
			this.level = level;
			this.levelPercent = levelPercent;
		}
	}
}
