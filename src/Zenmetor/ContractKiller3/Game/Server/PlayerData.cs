/*
 * Serializable record of one player's progress, event, energy, supply and PvP counters, which the
 * version converters read and change.
 */
using System;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Lists start empty rather than null in a newly built instance.
        /// </summary>
        public List< string > PendingVIPEventRewards = new List< string >();
        public string CurrentEventName;
        public string CurrentBracketEventName;
        public string CurrentBracketEventBracketName;
        public string CurrentBracketEventBracketRefId;
        public string LastFinishedEventName;
        public int APInLastFinishedEvent;
        public long CurrentVIPEventHCSpent64;
        public int CurrentVIPEventHCSpent;
        public DateTime LastLeaderboardSync;
        public List< string > ActiveLeaderboards = new List< string >();
        /// <summary>
        /// Completed missions are kept in two forms: plain ids here, and CompletedMissionData
        /// entries below, which the 0.4.0 converter fills from the tutorial missions entry.
        /// </summary>
        public List< string > CompletedMissions = new List< string >();
        public List<CompletedMissionData> CompletedMissions_02 = new List<CompletedMissionData>();
        /// <summary>
        /// The 1.0.3.mi5 converter caps this at the highest level's experience.
        /// </summary>
        public int Experience;
        public int Level;
        public int LevelPercent;
        public int IAPsPurchased;
        public float RealMoneySpent;
        public int ChallengesTodayCount;
        public DateTime ChallengesDay;
        public int EnergyBars;
        public DateTime LastEnergyWaistOrRestore;
        public int SupplyCount;
        public double SupplyCountNew;
        public DateTime LastTimeOfCollectSupply;
        public int Wins;
        public int Loses;
        public DateTime pvpUnBlockTime;
        public DateTime baseAttackedMaxTimeOfFinish;
    }
}
