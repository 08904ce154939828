/*
 * Mission outcomes, where Failed is an alias with the same value as Fail.
 */
namespace Zenmetor.ContractKiller3.Model {
    public enum CVAMissionResultType{
        None,
        Fail,
        Failed = Fail,
        Success
    }
}
