/*
 * Serializable clan base state: a string-to-string defendersSetup, a clan war field id and a
 * lockerPlayerId, all starting empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class ClanBaseState
    {
        public Dictionary<string, string> defendersSetup = new Dictionary<string, string>();
        public string clanWarFieldId = string.Empty;
        public string lockerPlayerId = string.Empty;
    }
}
