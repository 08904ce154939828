namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A record for drops, that can be used to grab drops from a specific group,
    /// based on various criteria.  This is used to grab enemy drops, mission rewards,
    /// and other types of drops. 
    /// </summary>
    public class DropRef : EntityRef, IOverridableRef
    {
        /// <summary>
        /// Indicator we can use to look at the 'text' value of the drop string and see if it is empty.
        /// </summary>
        public const string EMPTY_DROP_STRING = "None";

        /// <summary>
        /// Holds the 'group' of drops this can refer to.  All drops with the same group can be
        /// includeded in a possible random loot, this is how we group them.
        /// </summary>
        public string dropGroup;
        /// <summary>
        /// Holds the 'sub' group of drops this can refer to.  This can be used to specialize
        /// drops within a group.  (eg: In the MissionRewardGroup, you can group the same storeitem to
        /// be earned across multiple missions.)
        /// 
        /// Alternatively, also used to differentiate between EnemyDropGroups.  (Enemy class ids must be furnished
        /// with the Drops record.)
        /// </summary>
        public string dropSubGroup;
        /// <summary>
        /// Holds the id of the drop.  IT IS CRITICAL THIS VALUE IS EITHER "None" (aka, EMPTY_DROP_STRING) or
        /// it is a valid ID of a store item record.
        /// </summary>
        public string storeItemId;
        /// <summary>
        /// Holds the weight of the drop.  Ignored in mission drops, used in enemy drops.
        /// </summary>
        public float weight;
        /// <summary>
        /// Holds the priority of the drop.  Ignored in enemy drops (if it's weight is > 0), used in mission drops.
        /// </summary>
        public float priority;
        /// <summary>
        /// Holds whether or not the drop is enabled or not.
        /// </summary>
        public bool enabled;
        /// <summary>
        /// A cached StoreItemRef that is pointed to by the storeItemId, for easy referential awesomeness.
        /// </summary>
        public StoreItemRef storeItem {  get; private set; }

        /// <summary>
        /// Refresh the data for this ref.
        /// </summary>
        public void Refresh()
        {
            string drop = Get_storeItemId();
            // Both null/empty and "None" in any letter case mean no drop. Any other id must
            // resolve to a store item.
            if (string.IsNullOrEmpty(drop) || drop.ToLower() == EMPTY_DROP_STRING.ToLower())
            {
                storeItem = null;
            }
            else
            {
                // The overridden id is used, so Refresh must be called again after overrides
                // change.
                storeItem = reference.Get<StoreItemRef>(drop);
            }
        }

        /// <summary>
        /// Gets the drop group this belongs to. Uses an override if available.
        /// </summary>
        /// <returns>The drop group this belongs to.</returns>
        public string Get_dropGroup()
        {
            return GetOverrideOrDefault<string>("dropGroup", dropGroup);
        }

        /// <summary>
        /// Gets the drop sub group this belongs to. Uses an override if available.
        /// </summary>
        /// <returns>The the drop sub group this belongs to.</returns>
        public string Get_dropSubGroup()
        {
            return GetOverrideOrDefault<string>("dropSubGroup", dropSubGroup);
        }

        /// <summary>
        /// Get the store item which is the actual drop. Uses an override if available.
        /// </summary>
        /// <returns>The store item which is the actual drop.</returns>
        public string Get_storeItemId()
        {
            return GetOverrideOrDefault<string>("storeItemId", storeItemId);
        }

        /// <summary>
        /// Gets the weight of this drop. Uses an override if available.
        /// </summary>
        /// <returns>The weight.</returns>
        public float Get_weight()
        {
            return GetOverrideOrDefault<float>("weight", weight);
        }

        /// <summary>
        /// Gets the priority of this drop. Uses an override if available.
        /// </summary>
        /// <returns>The priority.</returns>
        public float Get_priority()
        {
            return GetOverrideOrDefault<float>("priority", priority);
        }

        /// <summary>
        /// Gets whether or not this drop is enabled. Uses an override if available.
        /// </summary>
        /// <returns>Whether or not this drop is enabled.</returns>
        public bool Get_enabled()
        {
            return GetOverrideOrDefault<bool>("enabled", enabled);
        }
    }
}
