/*
 * Tier coefficient record with overridable coefficient getters and a class-wide list of every
 * instance, sorted by tier_for_formula. The first CacheReference call made while the static list
 * is null fills and sorts it from the reference store. Later calls reuse that list until
 * ClearCache sets it back to null. GetAllSorted returns null until some instance has cached.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class TierCoefficientsRef : EntityRef
	{
		/// <summary>
		/// Shared by all instances, so ClearCache on any one instance resets it for all of them.
		/// </summary>
		private static List<TierCoefficientsRef> _sorted;

		public TierCoefficientsRef() : base()
		{
			
		}

		public float tier_for_formula { get; set; }

		public float coeffA { get; set; }

		public float Get_coeffA()
		{
			return this.GetOverrideOrDefault("coeffA", this.coeffA);
		}

		public float coeffB { get; set; }

		public float Get_coeffB()
		{
			return this.GetOverrideOrDefault("coeffB", this.coeffB);
		}

		public float currency_inflation_coeff_tc { get; set; }

		public float Get_currency_inflation_coeff_tc()
		{
			return this.GetOverrideOrDefault("currency_inflation_coeff_tc", this.currency_inflation_coeff_tc);
		}

		public float currency_inflation_coeff_sc { get; set; }

		public float Get_currency_inflation_coeff_sc()
		{
			return this.GetOverrideOrDefault("currency_inflation_coeff_sc", this.currency_inflation_coeff_sc);
		}

		public override void ClearCache()
		{
			base.ClearCache();
			TierCoefficientsRef._sorted = null;
		}
		
		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			if (TierCoefficientsRef._sorted == null)
			{
				TierCoefficientsRef._sorted = reference.GetAll<TierCoefficientsRef>();
				// Sorts in ascending order of tier; for example, tiers 3, 1, 2 become 1, 2, 3.
				TierCoefficientsRef._sorted.Sort((TierCoefficientsRef a, TierCoefficientsRef b) => a.tier_for_formula.CompareTo(b.tier_for_formula));
			}
		}
		
		/// <summary>
		/// Returns the shared list itself rather than a copy, so a caller that changes it changes
		/// it for all callers.
		/// </summary>
		public static List<TierCoefficientsRef> GetAllSorted()
		{
			return TierCoefficientsRef._sorted;
		}
	}
}
