/*
 * Shows the global player leaderboard and adds a nickname search. Entries come from a rank-range
 * request starting at rank 1, and the player's own row comes from a player-entry request. Both
 * replies go to the base class, which draws the plates. A search sends the typed value as a
 * nickname lookup, then opens the first matching profile or shows a warning.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.Localization;
using zenmetor.Gluon;

namespace Zenmetor.ContractKiller3
{
	public class GlobalLeaderboardsPage : LeaderboardsPage
	{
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
			return Strings.GetString("LID_SEARCH_PLAYER");
		}

		protected override void Search()
		{
			// The list always holds one value, the text that OnSearchTap stored in _searchingValue
			// before clearing the input field.
			var fbIdentifiers = new List<string>();
			fbIdentifiers.Add(_searchingValue);
			// Asks for at most one player matching the nickname, with a 60-second timeout; the
			// reply goes to OnSearchResponse.
			zenmetor.Gluon.Gluon.Instance.SearchForPlayers(PlayerCredentialType.NICKNAME, fbIdentifiers, 1, OnSearchResponse, 60.0f);
		}

		protected override int GetMinNameLength()
		{
			return 1;
		}

		protected override void InitLeaderboardPlate(LeaderboardPlate plate, RankedLeaderboardEntry entry, UIScrollView scrollView, bool isMine)
		{
			if (plate != null)
			{
				// Passes false for the clan flag, so the plate shows extraInfo as the name and a
				// tap opens a player profile.
				plate.Init(entry, false, scrollView, isMine, true);
			}
		}

		void OnSearchResponse(SearchForPlayersMessage message)
		{
			// Only the first match is used. An incomplete reply and an empty result both fall
			// through to the not-found warning.
			if (message.complete && message.response.players.Count > 0)
			{
				PlayerProfileDialog.Create((PlayerInfo)message.response.players[0]);
			}
			else
			{
				var message2 = Strings.GetStringFormat("LID_PLAYER_WITH NICKNAME_NOT FOUND", _searchingValue);
				// The empty action and empty second button text give a single-button dialog that
				// only closes.
				GirlStandardDialog.Create(Strings.GetString("LID_WARNING"), message2, Strings.GetString("LID_OK"), () => { }, string.Empty, null);
			}
		}
	}
}
