/*
 * Serializable list of clan-war fights. Each fight records the attacker and defender player ids, a
 * cell Coord, a finished flag and a start time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarsFightsLog
    {
        public List<ClanWarsFight> fights = new List<ClanWarsFight>();
    }
    
    [Serializable]
    public class ClanWarsFight
    {
        public string attackerPlayerId;
        public string defenderPlayerId;
        public Coord coord;
        public bool finished;
        public DateTime startTime;
    }
}
