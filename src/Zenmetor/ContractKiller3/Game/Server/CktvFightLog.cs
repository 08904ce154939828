/*
 * Records one fight of a replay: its place, end time, both sides' snapshots, the outcome with
 * trophies and fourth currency won, fog cells opened that turn and the traps triggered. Four
 * fields use short JsonProperty keys.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CktvFightLog
    {
        public Coord coord;
        public DateTime endTime;
        [JsonProperty("aState")]
        public CktvReplayMemberState attackerState;
        [JsonProperty("dState")]
        public CktvReplayMemberState defenderState;
        
        public bool win;
        public int trophiesWon;
        public long fourthCurrencyWon;
        
        [JsonProperty("fOpenedTT")]
        public List<Coord> fogOpenedThisTurn;
        [JsonProperty("triTpars")]
        public Dictionary<int, bool> triggeredTraps;
    }
}
