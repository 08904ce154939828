namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// EnemyClassName: Localization IDs for names and descriptions for enemy classes (used in pause menu).
    ///      An enemy class is: AP, ER, PR, etc.
    /// </summary>
    public class EnemyClassNameRef : EntityRef, ILocRef
    {
        /// <summary>
        /// The string name of the enemy class (as it appears in the Enemies file).
        /// </summary>
    	public string enemy_class;
    	
    	/// <summary>
    	/// Localization ID to use for displaying the full name of this enemy class.
    	/// </summary>
    	public string lid { get; set; }
    }
}
