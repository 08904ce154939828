namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// PVPDrop: This entity specifies a drop that is gained during PVP duel.
    /// It contains 1) marker value that is equal to the most appropriate bot's 
    /// power level and 2) drop group id. Drop group contains distinct drops 
    /// with their own drop group ids (and that based on AP mode level).
    /// </summary>
    public class PVPDropRef : EntityRef, ITierRef
    {
        /// <summary>
        /// Marker value that should take value of the most appropriate
        /// PVP bot. This value determines which entity is to be selected.
        /// </summary>
        public float tier { get; set; }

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
            // Same override rule as other drop group ids. Without an override this returns the
            // field as is, even when it is null.
            return GetOverrideOrDefault<string>("dropGroup_id", dropGroup_id);
        }
    }
}
