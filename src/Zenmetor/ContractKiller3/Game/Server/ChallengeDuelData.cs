/*
 * Serializable record of a duel's opponent id, revenge mail id and base tier at duel start.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ChallengeDuelData
    {
        public string opponentId;
        public string revengeMailId;
        public float baseTierOnStartDuel;
    }
}
