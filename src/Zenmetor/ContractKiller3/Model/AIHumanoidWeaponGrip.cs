/*
 * Names how a humanoid holds its weapon: assault rifle, pistol or minigun grip.
 */
namespace Zenmetor.ContractKiller3.Model{
    public enum AIHumanoidWeaponGrip{
        AssaultRifle,
        Pistol,
        Minigun
    }
}
