/*
 * Holds one parameter's values per tier, given as a comma-separated string. CacheReference parses
 * that string into floats, and GetValueForTier reads from the parsed list. The result is 0 until
 * CacheReference runs or when the string is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Game;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
	public class BaseInitialParameterRef : EntityRef
	{
		public string values_per_tier;

		public UpgradeType parameter_id;

		private List<float> _valuesPerTierList = new List<float>();

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			// Parsing uses the invariant culture, so "1.5" reads the same whatever the device
			// locale is. Spaces next to commas are handled by HumanListToArray.
			_valuesPerTierList =
				RefUtils.HumanListToArray(values_per_tier)
					.Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture))
					.ToList();
		}

		public float GetValueForTier(int tier)
		{
			if (_valuesPerTierList.Count <= 0)
			{
				return 0;
			}
			// Tiers are 1-based and clamped to the list. With "1.5, 2, 3", tier 1 gives 1.5, tier
			// 5 gives 3, and tier 0 or below gives 1.5.
			return _valuesPerTierList[Mathf.Clamp(tier - 1, 0, _valuesPerTierList.Count - 1)];
		}
	}
}
