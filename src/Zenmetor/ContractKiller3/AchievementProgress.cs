using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The stored progress of one achievement type (AchievementsData keeps them in PlayerPrefs as
	/// JSON, each with its class name): what the game events reported, and how far that goes
	/// towards an achievement's parameter.
	/// </summary>
	[Serializable]
	public abstract class AchievementProgress
	{
		[SerializeField]
		private AchievementType _type;

		/// <summary>
		/// The progress of a type that has none yet, kept as the type's AchievementProp says: a count,
		/// the highest value, or the strings reported.
		/// </summary>
		public static AchievementProgress Create(AchievementType type)
		{
			AchievementProgress progress;
			switch (Model.AchievementRef.GetAchievementPropByType(type))
			{
				case Model.AchievementProp.Countable:
					progress = new AchievementProgress_Countable();
					break;
				case Model.AchievementProp.Integer:
					progress = new AchievementProgress_Integer();
					break;
				default:
					progress = new AchievementProgress_String();
					break;
			}
			progress._type = type;
			return progress;
		}

		public AchievementType Type()
		{
			return _type;
		}

		/// <summary>
		/// Records one event's data.
		/// </summary>
		public abstract void Update(string data);

		/// <summary>
		/// How far the progress goes towards the achievement's parameter, in percent.
		/// </summary>
		public abstract float GetPercentage(string achievementParameter);
	}
}
