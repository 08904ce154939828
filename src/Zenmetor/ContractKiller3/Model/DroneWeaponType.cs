/*
 * Lists the weapons a drone can carry: minigun, rocket launcher, heal gun and shield gun.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum DroneWeaponType{
        minigun,
        rocket_launcher,
        heal_gun,
        shield_gun,
    }
}
