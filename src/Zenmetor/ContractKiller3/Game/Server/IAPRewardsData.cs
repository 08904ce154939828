using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// This class contains game state data for IAP (In App Purchases) rewards.
    /// Once the player purchases an IAP item, and the reward for the purchase is given
    /// we save the corresponding information here.
    /// </summary>
    [Serializable]
    public class IAPRewardsData
    {
        /// <summary>
        /// Serialized by Unity so the counts persist with the game state.
        /// </summary>
        [SerializeField]
        List<RewardRecord> records = new List<RewardRecord>();
        
        public IAPRewardsData()
        {
        }

        /// <summary>
        /// How many times the reward with the given id was given to the player
        /// </summary>
        public int GetRewardGivenCount( string rewardId )
        {
            RewardRecord record = GetRecord(rewardId);
            // A reward that was never granted has no record and counts as zero.
            return record == null ? 0 : record.getGivenCount();
        }

        /// <summary>
        /// Register to the game state that the reward was given for an IAP purchase 
        /// </summary>
        public void RewardWasGiven( string rewardId )
        {
            // The first grant creates a record, so each reward id has at most one record.
            GetOrCreateRecord( rewardId ).IncreaseGivenCount();
        }

        RewardRecord GetOrCreateRecord( string rewardId )
        {
            RewardRecord record = GetRecord( rewardId );

            if( record == null )
            {
                record = new RewardRecord( rewardId );
                records.Add( record );
            }

            return record;
        }

        RewardRecord GetRecord( string rewardId )
        {
            // Linear search matching the id with ordinal string equality; only the first match is
            // returned.
            return records.Find( r => r.GetRewardId() == rewardId );
        }
    }

    /// <summary>
    /// This class contains a game state record for an IAP reward.
    /// It helps in keeping count for how many times the reward with the given id was given 
    /// to the player
    /// </summary>
    [Serializable]
    public class RewardRecord
    {
        [SerializeField]
        private string reward_id;
        
        [SerializeField]
        private int given_count;

        /// <summary>
        /// A new record starts at zero; the caller increments it right after creating it.
        /// </summary>
        public RewardRecord( string rewardId )
        {
            reward_id = rewardId;
            given_count = 0;
        }

        /// <summary>
        /// Reward id is same as reward id in reward ref
        /// </summary>
        public string GetRewardId()
        {
            return reward_id;
        }

        /// <summary>
        /// Count how many times the reward was given to the player
        /// </summary>
        public int getGivenCount()
        {
            return given_count;
        }

        public void IncreaseGivenCount()
        {
            // No upper bound; the count grows by one per grant.
            ++given_count;
        }
    }
}
