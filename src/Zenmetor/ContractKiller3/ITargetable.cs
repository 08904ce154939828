/*
 * Gives access to the TargetableBehaviour of an object that can be targeted.
 */
namespace Zenmetor.ContractKiller3{
    public interface ITargetable {
        TargetableBehaviour targetableBehaviour{ get; }
    }
}
