/*
 * Per-floor scoring values for regular, headshot and consumable kills, plus a list of combo
 * bonuses.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class EndlessFloorScoringRef : EntityRef
	{
		public int floor;
		
		public int scoreForRegularKill;
		
		public int scoreForHeadshotKill;
		
		public int scoreForConsumableKill;
		
		public int maxScoreValidationValue;
		
		public List<int> comboScores;
		
		public EndlessFloorScoringRef() : base()
		{
		}
		
		/// <summary>
		/// comboIndex is 1-based: index 1 reads comboScores[0]. An index of 0, or one past the
		/// list's count, throws ArgumentOutOfRangeException.
		/// </summary>
		public int GetComboBonus(int comboIndex)
		{
			return this.comboScores[comboIndex - 1];
		}
	}
}
