/*
 * When the reference is cached, the list of score reward ids is resolved into ScoreRewardRef
 * objects, which are kept in ascending score order.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Model
{
    public class ChaseItemsRef : EntityRef
    {
        public List<string> rewardsList;

        public List<ScoreRewardRef> rewards = new List<ScoreRewardRef>();

        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);

            for (int i = 0; i < rewardsList.Count; ++i)
            {
                ScoreRewardRef scoreRefReward = iReference.Get<ScoreRewardRef>(rewardsList[i]);
                rewards.Add(scoreRefReward);
            }

            // Sorts ascending by score, e.g. scores 300, 100, 200 end as 100, 200, 300; List.Sort
            // is not stable, so equal scores may come out in any order.
            rewards.Sort(delegate (ScoreRewardRef a, ScoreRewardRef b)
            {
                return a.score.CompareTo(b.score);
            });
        }
    }
}
