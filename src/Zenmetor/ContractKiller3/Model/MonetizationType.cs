namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Whether an offer is for players who have paid (Yes), who have not (No), or for everyone.
    /// </summary>
    public enum MonetizationType{
        Any,
        Yes,
        No,
    }
}
