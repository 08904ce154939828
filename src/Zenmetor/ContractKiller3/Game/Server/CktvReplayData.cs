/*
 * Top-level replay record: a version, total trophies, the war field, both clans and the list of
 * fight logs. Every field is serialized under the short key given in its JsonProperty.
 */
using System;
using System.Collections.Generic;
using Zenmetor.JSON;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class CktvReplayData
    {
        [JsonProperty("Rev")]
        public int replayVersion;
        [JsonProperty("tTr")]
        public int totalTrophies;
        [JsonProperty("CWF")]
        public string clanWarFieldId;
        [JsonProperty("dc")]
        public string defenderClan;
        [JsonProperty("ac")]
        public string attackerClan;
        [JsonProperty("flog")]
        public List<CktvFightLog> fightLogs;
    }
}
