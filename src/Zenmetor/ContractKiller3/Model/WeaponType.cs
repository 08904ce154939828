namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Class of a weapon. Undefined is 0, so a record that names no weapon type requires none.
    /// </summary>
    public enum WeaponType{
        Undefined,
        Assault,
        Sniper,
        Heavy,
        Energy,
        GrenadeLauncher,
        AssaultGrenadeLauncher,
        Null,
    }
}
