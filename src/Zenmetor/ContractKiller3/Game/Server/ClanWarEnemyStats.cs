/*
 * Serializable record of three numeric stats for an enemy clan: creation time, XP and
 * enemyClanPlayedCW.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarEnemyStats
    {
        public long enemyClanCreationTime;
        public long enemyClanXP;
        public long enemyClanPlayedCW;
    }
}
