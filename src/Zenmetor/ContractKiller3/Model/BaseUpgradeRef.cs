/*
 * Adds a bot index to an upgrade entry. GetAllUpgradesForBots returns the entries with a positive
 * bot_index, sorted by that index in ascending order.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class BaseUpgradeRef : UpgradeRef
	{
		public int bot_index;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
		}

		public static List< BaseUpgradeRef > GetAllUpgradesForBots( IReference reference )
		{
			// Entries with bot_index 0 or negative are left out.
			var result = reference.GetAll<BaseUpgradeRef>().FindAll(u => u.bot_index > 0);
			result.Sort( ( up1, up2 ) => up1.bot_index.CompareTo( up2.bot_index ) );
			return result;
		}
	}
}
