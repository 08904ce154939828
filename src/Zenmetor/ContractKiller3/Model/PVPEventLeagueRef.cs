namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Defines leagues, which contain brackets that distribute rewards.
    /// </summary>
    public class PVPEventLeagueRef : EntityRef, ILocRef
    {
        /// <summary>
        /// Localization id reference.
        /// </summary>
        public string lid { get; set; }
        
        /// <summary>
        /// Resource path to icon.
        /// </summary>
        public string icon_path;
        
        /// <summary>
        /// Determines order.
        /// </summary>
        public int priority;
    }
}
