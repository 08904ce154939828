/*
 * Names energy event kinds with fixed values from 0 to 3, where None is 0.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum CVAEnergyEventType{
        None = 0,
        FullLost = 1,
        EveryTime = 2,
        NoEnergyAtStart = 3,
    }
}
