/*
 * Logs clan-war TV view events (click, open and close) through Env.gameAnalytics. Each event
 * carries a dictionary built by GetDataGroups, which merges the standard data groups, then sets
 * war-specific keys and blanks many others.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Analytics;

namespace Zenmetor.ContractKiller3
{
	public class CKTVAnalytics
	{
		public CKTVAnalytics() { }

		public void AW__TV_CLICK(Game.Server.ClanWarBattleLogEntry entry)
		{
			Env.gameAnalytics.LogEvent("AW", "TV_CLICK", string.Empty, "TV_CLICK", null, null, GetDataGroups(entry)
			);
		}

		public void AW__TV_OPEN(Game.Server.ClanWarBattleLogEntry entry, string war_map)
		{
			Env.gameAnalytics.LogEvent("AW", "TV_OPEN", string.Empty, "TV_OPEN", null, null, GetDataGroups(entry, war_map)
			);
		}

		public void AW__TV_CLOSE(Game.Server.ClanWarBattleLogEntry entry, string war_map, float tv_perc)
		{
			// Converts the fraction to a percent; for example, 0.734 becomes 73. The event is
			// marked COMPLETE only when tv_perc is exactly 1, so 0.999 is SKIP even though it
			// rounds to 100.
			int tv_percent = Mathf.RoundToInt(tv_perc * 100f);

			Env.gameAnalytics.LogEvent("AW", "TV_CLOSE",  (tv_perc.Equals(1f) ?"COMPLETE":"SKIP"), "TV_CLOSE", tv_percent, null, GetDataGroups(entry, war_map, tv_perc)
			);
		}

		/// <summary>
		/// TV_CLICK relies on the defaults, so war_map is empty and tv_perc is sent as "0".
		/// </summary>
		private Dictionary<string, string> GetDataGroups(Game.Server.ClanWarBattleLogEntry entry, string war_map = "", float tv_perc = 0 )
		{
			var result = Services.GameAnalytics.Merge(
				Data.GetDataGroupPLST(false),
				Data.GetDataGroupAB(),
				Data.GetDataGroupNAV(),
				Data.GetDataGroupCPLST(false),
				Data.GetDataGroupPVP(false),
				Data.GetDataGroupCUW(false),
				Data.GetDataGroupSOC(),
				Data.GetDataGroupAW(),
				Env.gameAnalytics.deepLinking.GetDataGroupDL()
			);
			
			// The war id is built from the slot times plus, for an attack entry, the enemy clan's
			// name and creation time; otherwise it uses the player's own clan's.
			result["war_id"] = Calculator.GenerateClanWarId(entry.timeSlot.start, entry.timeSlot.end, (entry.isAttacker) ? entry.enemyClan : Env.clan.rules.GetClanName(), (entry.isAttacker) ? entry.enemyClanCreationTime : Env.clan.rules.GetClanState().creation_time );
			result["opp_al_id"] = Calculator.CreateClanId(entry.enemyClan, entry.enemyClanCreationTime);
			result["opp_al_name"] = entry.enemyClan;
			// The war map goes to opp_map for an attack entry and to clan_map otherwise; the other
			// key gets an empty string.
			result["opp_map"] = (entry.isAttacker) ? war_map : string.Empty;
			result["tv_perc"] = Mathf.RoundToInt(tv_perc * 100f).ToString();
			result["draw_flag"] = "0";
			// For an attack entry this reads "clan_id" from the merged groups, which must contain
			// that key or the indexer throws KeyNotFoundException.
			result["win_id"] = (entry.isAttacker) ? result["clan_id"] : result["opp_al_id"];

			//CLAN_WAR
			result["utc_start"] = entry.timeSlot.start.ToString();
			result["utc_end"] = entry.timeSlot.end.ToString();
			result["clan_map"] = (entry.isAttacker) ? string.Empty : war_map;
			
			//AW not logging groups
			//OPP_AL
			result["wwon"] = string.Empty;
			// These keys are overwritten with empty strings, so any values the merged groups
			// placed under them are not sent.
			result["wfail"] = string.Empty;
			result["wars_cons"] = string.Empty;
			result["wars_ttl"] = string.Empty;
			
			//OPP_CELL
			result["trap_lvl"] = string.Empty;
			
			//OPP_AL
			result["opp_al_lvl"] = string.Empty;
			result["opp_al_xp"] = string.Empty;
			result["opp_al_bp"] = string.Empty;
			result["opp_al_league"] = string.Empty;
			result["opp_wwon"] = string.Empty;
			result["opp_wfail"] = string.Empty;
			
			//OPP_CELL #2
			result["opp_trap_lvl"] = string.Empty;
			result["opp_cell_br"] = string.Empty;
			result["mc_coords"] = string.Empty;
			
			//CLAN
			result["clan_day"] = string.Empty;
			result["clan_turn"] = string.Empty;
			result["clan_pos"] = string.Empty;
			result["clan_policy"] = string.Empty;
			result["clan_entr_lvl"] = string.Empty;
			result["clan_entr_rnk"] = string.Empty;
			result["clan_members"] = string.Empty;
			result["clan_bp"] = string.Empty;
			result["clan_lvl"] = string.Empty;
			result["clan_xp"] = string.Empty;
			result["clan_event"] = string.Empty;
			result["clan_league"] = string.Empty;
			result["clan_perk"] = string.Empty;
			result["clan_ttl_br"] = string.Empty;
			result["clan_plc_br"] = string.Empty;
			result["clan_cl"] = string.Empty;
			
			return result;
		}
	}
}
