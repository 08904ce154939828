/*
 * Global clan leaderboard page. Search opens a clan overview dialog for the typed value, and the
 * minimum search length comes from the clan-name length rule. Ranks 1 through _maxEntries are
 * requested with entity type PLAYER. The own entry is requested by clan name only while the player
 * is in a clan.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
public class GlobalClanLeaderboardsPage : LeaderboardsPage
{
	//---------------------------------------------------------------------------
	protected override string GetDefaultSearchText()
	{
		return Strings.GetString("LID_SEARCH_CLAN");
	}

	//---------------------------------------------------------------------------
	protected override void Search()
	{
		ClanOverviewDialog.Create(_searchingValue);
	}
	
	//---------------------------------------------------------------------------
	protected override void GetLeaderboardsEntriesByRank()
	{
		Env.gluon.GetLeaderboardEntriesByRankRange(_id, 1, this._maxEntries, zenmetor.Gluon.EntityType.PLAYER, 
		                                           OnLeaderboardEntriesReceived);
	}
	
	//---------------------------------------------------------------------------
	protected override void GetMyLeaderboards()
	{
		if(Env.clan.rules.IsInClan())
		{
			Env.gluon.GetLeaderboardClanEntry(_id, Env.clan.rules.GetClanName(), OnLeaderboardMyEntryReceived);
		}
		else
		{
			// Outside a clan there is no own entry to ask for, so ActionComplete is called
			// directly in place of a reply.
			this._myEntry = null;
			ActionComplete();
		}
	}
	
	//---------------------------------------------------------------------------
	protected override int GetMinNameLength()
	{
		return Env.play.rules.consts.ClanNameLengthMin;
	}
	
	//---------------------------------------------------------------------------
	protected override void InitLeaderboardPlate(LeaderboardPlate plate, zenmetor.Gluon.RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine)
	{
		if(plate != null)
		{
			// Unlike the endless-mode page, the second argument is true here.
			plate.Init(entry, true, scrollView, isMine, true);
		}
	}
}
}
