/*
 * Serializable clan war state that defaults to Ended with empty ids and names. beginTime and
 * endTime default to the UTC time at which the instance is created.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanWarState
    {
        public ClanWarStatus status = ClanWarStatus.Ended;
        public string enemyClanId = string.Empty;
        public string clanWarFieldId = string.Empty;
        public DateTime beginTime = DateTime.UtcNow;
        public DateTime endTime = DateTime.UtcNow;
        public string seasonBoard = string.Empty;
        public string clanWarSeasonName = string.Empty;
    }
}
