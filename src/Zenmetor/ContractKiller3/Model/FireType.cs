/*
 * Names firing modes: auto, burst and charge.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum FireType{
        auto,
        burst,
        charge,
    }
}
