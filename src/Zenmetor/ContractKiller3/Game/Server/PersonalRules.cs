/*
 * Derives a player's contribution level from the contribution XP kept in the game state and the
 * level references, and reads the bridge limit of that level. Level lookups rebuild a dictionary
 * keyed by level number from all level references on each call, and FindContributionLevelByXp
 * walks it in level order.
 */
using System.Linq;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class PersonalRules
    {
        protected readonly PlayRules _playRules;

        public IReference reference { get { return _playRules.reference; } }

		public PersonalRules(PlayRules playRules)
        {
            _playRules = playRules;
        }

		public long GetContributionXP()
		{
            return _playRules.gameState.contribExp;
		}

		public PersonalContributionLevelRef GetContributionLevelRef()
		{
			return FindContributionLevelByXp(GetContributionXP());
		}

		public virtual Dictionary<int, PersonalContributionLevelRef> GetContributionLevelRefs()
		{
            return _playRules.reference.GetAll<PersonalContributionLevelRef>().ToDictionary(c => c.level);
		}

		public virtual PersonalContributionLevelRef GetMaxLevelRef()
		{
			var maxLevel = _playRules.reference.GetAll<PersonalContributionLevelRef>().Max(c => c.level);
			return GetContributionLevelRefs()[maxLevel];
		}

		/// <summary>
		/// Returns the highest level whose xp_req is at most xp, starting at startingLevel: with
		/// requirements 0, 100 and 300 for levels 0 to 2, xp 150 gives level 1. It returns null
		/// when the first level already needs more, and the max level when all are reached; every
		/// level number in the range must exist or the indexer throws.
		/// </summary>
		public PersonalContributionLevelRef FindContributionLevelByXp(long xp, int startingLevel = 0)
		{
			PersonalContributionLevelRef levelItem = null;
			PersonalContributionLevelRef returnItem = null;

			var maxLevel = GetMaxLevelRef().level;
			var refs = GetContributionLevelRefs();

			for (int i = startingLevel; i <= maxLevel; ++i)
			{
				levelItem = refs[i];
				if(levelItem.xp_req > xp)
					return returnItem;

				returnItem = levelItem;
			}
			return levelItem;
		}

		/// <summary>
		/// XP may be negative, but the total is clamped at 0; the returned flag is always false.
		/// </summary>
		public bool AddPersonalContributionXP(long xp)
		{
			bool needToRefreshContractKillerMedalCount = false;

			_playRules.gameState.contribExp += xp;
			if (_playRules.gameState.contribExp < 0)
				_playRules.gameState.contribExp = 0;

			return needToRefreshContractKillerMedalCount;
		}

        /// <summary>
        /// No matching level gives 0 bridges.
        /// </summary>
        public int GetMaxBridgesCount()
        {
            PersonalContributionLevelRef contributionLevelRef = GetContributionLevelRef();
            return contributionLevelRef == null ? 0 : contributionLevelRef.maxBridgesCount;
        }

	    public int GetMaxBridgesCountByContribExp(long exp)
	    {
		    var contributionLevelRef = FindContributionLevelByXp(exp);
		    return contributionLevelRef == null ? 0 : contributionLevelRef.maxBridgesCount;
	    }
    }
}
