namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// Bit flags that combine, for example PVE|PVEShort = 2|8 = 10. None is 1, not 0.
    /// </summary>
    [System.Flags]
    public enum CVAMissionMapType{
        None = 1<<0,
        PVE = 1<<1,
        PVELong = 1<<2,
        PVEShort = 1<<3,
        PVP = 1<<4,
        PVPLong = 1<<5,
        PVPShort = 1<<6,
    }
}
