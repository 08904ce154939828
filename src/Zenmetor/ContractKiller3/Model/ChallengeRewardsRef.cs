namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// ChallengeRewards: A bracket of challenge rewards. It contains a base tier
    /// and the drop group id of the rewards paid for it.
    /// </summary>
    public class ChallengeRewardsRef : EntityRef
    {
        /// <summary>
        /// Tier of this drop.
        /// </summary>
        public float base_tier { get; set; }

        /// <summary>
        /// Drop groud id. 
        /// </summary>
        public string dropGroup_id { get; set; }

        /// <summary>
        /// Gets the value of dropGroup_id that may be overriden by the 
        /// corresponding value in dev/ref.res resource.
        /// So if there exists any matching entry in ref.res then its "dropGroup_id"
        /// value will be returned, not the default one.
        /// </summary>
        /// <returns>The dropGroup_id value.</returns>
        public string Get_dropGroup_id()
        {
            // An override replaces the default only when a matching entry exists. Otherwise the
            // field value is returned as is.
            return GetOverrideOrDefault<string>("dropGroup_id", dropGroup_id);
        }
    }
}
