using System;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// A player's application to join the clan, with the level and VP the player had when applying.
    /// The leader accepts it (ClanService.AcceptJoinRequest) or declines it (DeleteJoinRequest).
    /// </summary>
    [Serializable]
    public class ClanJoinRequest
    {
        public PlayerInfo playerInfo;
        public int level;
        public long vp;
    }
}
