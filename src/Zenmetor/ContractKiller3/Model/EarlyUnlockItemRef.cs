namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// EarlyUnlockItem: Describes items that will *always* be available, even if they cost TC, be it items that cost 0 (armor, backpacks) 
    ///  or items that aren't going to be unlocked for months.
    /// </summary>
    public class EarlyUnlockItemRef : EntityRef
    {
        /// <summary>
        /// The id of the requiring chapter.
        /// </summary>
        public string chapter_id { get; set; }
    }
}
