/*
 * Shows a clan event leaderboard. The player's own row is replaced by the clan's entry, and each
 * plate acts as a clan plate. It inherits the pre-load sync from the event page. A player outside
 * any clan gets no own row: the step is completed directly and a clan rank of 0 is recorded.
 * Otherwise the parent event-page handler runs, and then the clan rank is recorded.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3
{
    public class PVPClanEventLeaderboardsPage : PVPEventLeaderboardsPage
    {
        protected override void GetLeaderboardsEntriesByRank()
        {
            Env.gluon.GetLeaderboardEntriesByRankRange(_id, 1, _maxEntries, EntityType.PLAYER, OnLeaderboardEntriesReceived);
        }

        protected override void GetMyLeaderboards()
        {
            if (Env.clan.rules.IsInClan())
            {
                // Requests the entry keyed by the player's clan name. The reply completes the
                // second pending step.
                Env.gluon.GetLeaderboardClanEntry(_id, Env.clan.rules.GetClanName(), OnLeaderboardMyEntryReceived);
            }
            else
            {
                // No request is sent, so ActionComplete is called here to count down the step the
                // request would have completed.
                Analytics.Calculator.SaveClanEventRank(0);
                _myEntry = null;
                ActionComplete();
            }
        }

        protected override void OnLeaderboardMyEntryReceived(GetLeaderboardEntriesMessage message)
        {
            // The parent handler also records the global or bracket rank for the current event
            // type before the clan rank is saved.
            base.OnLeaderboardMyEntryReceived(message);

            if (message.succeeded)
            {
                var place = 0;
                if (message.response.entries.Count > 0)
                {
                    // Rank 0 is saved when the request succeeds but the clan has no entry.
                    place = (int)message.response.entries[0].entryValueRank;
                }

                Analytics.Calculator.SaveClanEventRank(place);
            }
        }

        protected override void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine)
        {
            if (plate != null)
            {
                // The clan flag makes the plate show ownerId as the name and open the clan
                // overview on tap.
                plate.Init(entry, true, scrollView, isMine, true);
            }
        }
    }
}
