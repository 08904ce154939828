/*
 * Player level record that resolves its level reward on caching and orders levels by level_index.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PlayerLevelRef : EntityRef
	{
		public int level_index;
		public int level_experience;
        public long level_health;
		public string level_reward_id;
	    public List<int> pvp_find_prices;

		public RewardRef level_reward;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			// The literal id "none" means no reward; level_reward_id must not be null, since
			// Equals is called on it.
			if (level_reward_id.Equals("none"))
			{
				level_reward = null;
			}
			else
			{
				level_reward = reference.Get<RewardRef>(level_reward_id);
			}
		}

		public override int CompareTo(Object another)
		{
			var ans = another as PlayerLevelRef;
			// Anything that is not a PlayerLevelRef compares as equal.
			if (ans == null)
				return 0;
            return level_index.CompareTo(ans.level_index);
		}

		/// <summary>
		/// Copies GetAll into a new list and sorts it with CompareTo, so levels come back by
		/// ascending level_index, e.g. 3, 1, 2 become 1, 2, 3.
		/// </summary>
		static public List<PlayerLevelRef> GetAllSorted(IReference reference)
		{
			var all = reference.GetAll<PlayerLevelRef>();
			var sorted = new List<PlayerLevelRef>(all);
			sorted.Sort();
			return sorted;
		}
	}
}
