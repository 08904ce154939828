namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// How an achievement's progress is kept: a count of events, an integer value, a string, or
    /// nothing.
    /// </summary>
    public enum AchievementProp{
        None,
        Countable,
        Integer,
        String,
    }
}
