/*
 * Logs clan actions (create, join, leave, apply, invite, decline, promote, demote, remove) as
 * social analytics events. Public methods pass an event name, and optionally a detail and a rank
 * label, through chained ProcessEvent overloads that fill in defaults before one logging call.
 */
using UnityEngine;
using System.Collections.Generic;

using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
    public class ClanAnalytics
    {
        public class Logger : LoggerSingleton<Logger>
        {
            public Logger()
            {
                SetLoggerName("GlobalLogger.GameAnalytic.Clan");
            }
        }

        /// <summary>
        /// Rank labels for promotion and demotion events; a rank missing here would make the
        /// indexer throw KeyNotFoundException.
        /// </summary>
        private Dictionary<ClanMemberState.Rank, string> RankNames = new Dictionary<ClanMemberState.Rank, string>()
        {
            {ClanMemberState.Rank.Member, "MEMBER"},
            {ClanMemberState.Rank.Officer, "OFFICER"},
            {ClanMemberState.Rank.ClanLeader, "LEADER"}
        };

        public void ClanCreated()
        {
            ProcessEvent("GUILD_CREATE");
        }

        public void JoinedClan()
        {
            ProcessEvent("GUILD_JOIN");
        }

        public void InviteDeclined()
        {
            // Invite and application declines share one event name and differ only in the third
            // field, INVITE or APPLY.
            ProcessEvent("GUILD_DECLINED", "INVITE");
        }

        public void ApplicationDeclined()
        {
            ProcessEvent("GUILD_DECLINED", "APPLY");
        }

        public void LeavedClan()
        {
            ProcessEvent("GUILD_LEAVE");
        }

        public void Promoted(ClanMemberState.Rank rank)
        {
            // The rank label goes in the name slot, so Promoted(Officer) logs GUILD_PROMOTED with
            // an empty third field and the name OFFICER.
            ProcessEvent("GUILD_PROMOTED", string.Empty, RankNames[rank]);
        }

        public void Demoted(ClanMemberState.Rank rank)
        {
            ProcessEvent("GUILD_DEMOTED", string.Empty, RankNames[rank]);
        }

        public void ApplicationToClanSent()
        {
            ProcessEvent("GUILD_APPLY");
        }

        public void InvitationToClanSent()
        {
            ProcessEvent("GUILD_INVITE");
        }
        
        public void MemberKickedOut()
        {
            ProcessEvent("GUILD_REMOVE");
        }


        private void ProcessEvent(string st2)
        {
            ProcessEvent(st2, string.Empty);
        }

        /// <summary>
        /// Reuses the event name as the name, so JoinedClan logs SOC, GUILD_JOIN, empty,
        /// GUILD_JOIN.
        /// </summary>
        private void ProcessEvent(string st2, string st3)
        {
            ProcessEvent(st2, st3, st2);
        }

        private void ProcessEvent(string st2, string st3, string name)
        {   
            var customData = Env.gameAnalytics.MergeDataForSOCEvents(string.Empty, string.Empty);
            Env.gameAnalytics.LogEvent("SOC", st2, st3, name, null,
                                        Analytics.Calculator.GetLastPlayedMissionLevel(),
                                        customData);
        }
    }
}
