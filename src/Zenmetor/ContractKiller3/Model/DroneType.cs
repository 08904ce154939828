/*
 * Lists drone kinds, with none first as the default value zero.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum DroneType{
        none,
        drone_minigun,
        drone_rocket,
        drone_kamikaze,
    }
}
