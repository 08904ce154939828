namespace Zenmetor.ContractKiller3.Model{
    /// <summary>
    /// CVAMissionMapType flags as int masks, to match against an offer's (int)mapType.
    /// </summary>
    public static class CVAMapType{
        public const int Mission = (int)CVAMissionMapType.PVE;
        public const int MissionLR = (int)CVAMissionMapType.PVELong;
        public const int MissionSR = (int)CVAMissionMapType.PVEShort;
        public const int PVP = (int)CVAMissionMapType.PVP;
        public const int PVPLR = (int)CVAMissionMapType.PVPLong;
        public const int PVPSR = (int)CVAMissionMapType.PVPShort;
    }
}
