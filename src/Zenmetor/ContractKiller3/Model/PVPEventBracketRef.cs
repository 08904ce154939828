using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Defines a bracket which event rewards will be broken up in.  Referenced to PVPEventRewards and
    /// indirectly by a pvpeventleague.
    /// </summary>
    public class PVPEventBracketRef : EntityRef
    {
        /// <summary>
        /// The min VP to still qualify for this bracket.
        /// </summary>
        public int minVP;

        /// <summary>
        /// The min amount of action points to qualify for this bracket.
        /// </summary>
        public int minAPInParentEvent;

        /// <summary>
        /// The parent event id this bracket is part of.
        /// </summary>
        public string parentEventID;

        /// <summary>
        /// The special event id.  This is a pvp season (EG: winter holiday...)
        /// </summary>
        public string specialEventID;

        /// <summary>
        /// The min amount of money spent overall to qualify for this bracket.
        /// </summary>
        public float minSpentMoney;

        /// <summary>
        /// The league id for this pvp event bracl.
        /// </summary>
        public string leagueId;

        /// <summary>
        /// The reward ids that are included in this bracket.
        /// </summary>
        public List<string> reward_ids;

        /// <summary>
        /// A cached list of all the rewards, for easy (non-db lookup).
        /// </summary>
        public List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();

        /// <summary>
        /// Caches the references for easy lookup later.  Sorts them as well.
        /// </summary>
        /// <param name="ireference"></param>
        public override void CacheReference( IReference ireference )
        {
            base.CacheReference( ireference );

            // reward_ids must not be null. An id that Find cannot resolve still adds its result to
            // the list.
            foreach ( string rewardId in reward_ids )
            {
                var eventReward = ireference.Find<PVPEventRewardRef>( rewardId );
                rewards.Add( eventReward );
            }
            // This orders by score, highest first. When both scores are 0 it orders by place_from,
            // lowest first. The comparer never returns 0 and is not symmetric for equal nonzero
            // scores, so the order of those is unstable.
            rewards.Sort( ( x, y ) => x.score < y.score ? 1 : x.score != 0 || y.score != 0 || x.place_from <= y.place_from ? -1 : 1 );

        }
    }
}
