/*
 * Exposes the weapon the player is currently using.
 */
namespace Zenmetor.ContractKiller3{
    public interface IPlayerWeaponController {
        PlayerWeapon CurrentWeapon{ get; }
    }
}
