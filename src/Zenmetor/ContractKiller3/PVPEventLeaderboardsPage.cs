/*
 * Shows a player leaderboard for a PvP event. It always syncs with the server before loading and
 * turns off search. SetEventType chooses what is recorded for analytics and whether the bracket
 * qualification rule applies. The player's rank is saved under the event's type after each
 * successful own-entry reply.
 */
using UnityEngine;
using zenmetor.Gluon;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
    public class PVPEventLeaderboardsPage : LeaderboardsPage
    {
        EventType _eventType;

        /// <summary>
        /// Should be called before the page loads, because both the analytics branch and
        /// IsQualified read this value.
        /// </summary>
        public void SetEventType(EventType evtType)
        {
            _eventType = evtType;
        }

        protected override bool NeedSyncWithServerBeforeUpdate()
        {
            return true;
        }

        protected override void GetLeaderboardsEntriesByRank()
        {
            Env.gluon.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, EntityType.PLAYER, OnLeaderboardEntriesReceived);
        }

        protected override void GetMyLeaderboards()
        {
            Env.gluon.GetLeaderboardPlayerEntry(_id, OnLeaderboardMyEntryReceived);
        }

        protected override string GetDefaultSearchText()
        {
            return string.Empty;
        }

        /// <summary>
        /// Search is not available on event boards, so a tap that gets past the length check does
        /// nothing.
        /// </summary>
        protected override void Search()
        {
        }

        protected override int GetMinNameLength()
        {
            return 1;
        }

        protected override void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            base.OnLeaderboardMyEntryReceived(message);

            if (message.succeeded)
            {
                // Rank 0 stands for a successful reply with no entry for the player.
                var place = 0;
                if (message.response.entries.Count > 0)
                {
                    place = (int)message.response.entries[0].entryValueRank;
                }

                // Event types other than the global and bracket events record no rank.
                switch (_eventType)
                {
                    case EventType.PVPEvent:
                        Analytics.Calculator.SaveGlobalEventRank(place);
                        break;

                    case EventType.PVPBracketEvent:
                        Analytics.Calculator.SaveBracketEventRank(place);
                        break;
                }
            }
        }

        protected override void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine)
        {
            if (plate != null)
            {
                plate.Init(entry, false, scrollView, isMine, IsQualified(entry));
            }
        }

        /// <summary>
        /// Only bracket events have a threshold. For example, with a reference value of 100, an
        /// entry with 80 points is unqualified and its plate shows the not-available text in place
        /// of the rank.
        /// </summary>
        private bool IsQualified(RankedLeaderboardEntry entry)
        {
            var result = true;

            if (_eventType == EventType.PVPBracketEvent)
            {
                result = entry.value >= RefUtils.GetInt(Env.play.reference, "qualification_pvp_bracketed_event_points");
            }

            return result;
        }
    }
}
