using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Rules;

namespace Analytics
{
	/// <summary>
	/// The data groups that the analytics events carry: each group is a new dictionary of string
	/// values read from Calculator and the game's state, so a caller may change or merge it
	/// (GameAnalytics.Merge keeps the first value of a key). "full" groups add the values that only
	/// some events report.
	///   PLST  the player's state          CPLST the player in his clan     BDS  the base defense
	///   CUW   the current clan war         PVP   duels and PvP events        SOC  social
	///   WUS   the weapon upgrade session   NAV   navigation                  MB   mystery boxes
	///   ECO   an economy event             AB    A/B testing                 AD   an ad
	///   PUSH  the last push notification   IAP   an in-app purchase          AW   ads watched
	/// </summary>
	public static class Data
	{
		/// <summary>
		/// Seconds from the start of the application to the first gameplay; -1 until it is
		/// recorded.
		/// </summary>
		private static float _gameLoadTime = -1f;

		/// <summary>
		/// Records how long the game took to load, once: the first gameplay calls it.
		/// </summary>
		public static void RecordGameLoadTime()
		{
			if (_gameLoadTime < 0f)
			{
				_gameLoadTime = Time.realtimeSinceStartup;
			}
		}

		#region Player

		public static Dictionary<string, string> GetDataGroupPLST(bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["player_id"] = Calculator.GetPlayerID();
			data["lvl"] = Calculator.PlayerLevel().ToString();
			data["xp"] = Calculator.PlayerExperience().ToString();
			data["hc"] = Calculator.HardCurrencyBalance().ToString();
			data["sc"] = Calculator.SoftCurrencyBalance().ToString();
			data["thirdc"] = Calculator.ThirdCurrencyBalance().ToString();
			data["fuel"] = Calculator.Fuel().ToString();
			data["payer"] = Calculator.GetPayersString();
			data["monetization"] = Calculator.MonetizationCounter().ToString();
			data["revenue"] = Calculator.TotalIAPRevenueInCents().ToString();
			data["version"] = Calculator.GetVersion();
			data["mission"] = Calculator.GetLastPlayedMissionID();
			data["mission_lvl"] = Calculator.GetLastPlayedMissionLevel().ToString();

			if (full)
			{
				data["time_session"] = Calculator.TimeInGame().ToString();
				data["time_total"] = Calculator.TotalTimeInGame().ToString();
				data["mission_type"] = Calculator.GetLastPlayedMissionType();
				data["mission_tier"] = Calculator.GetLastPlayedMissionTier();
				data["mission_difficulty"] = Calculator.GetLastPlayedMissionDifficulty();
				data["mission_progress"] = Calculator.GetLastPlayedMissionProgress().ToString();
				data["weapon_assault"] = Calculator.GetWeaponId(WeaponType.Assault);
				data["weapon_sniper"] = Calculator.GetWeaponId(WeaponType.Sniper);
				data["weapon_heavy"] = Calculator.GetWeaponId(WeaponType.Heavy);
				data["weapon_energy"] = Calculator.GetWeaponId(WeaponType.Energy);
				data["armor"] = Calculator.GetArmorId();
				data["drones"] = Calculator.GetDronesString();
				data["drone_active"] = Calculator.GetActiveDroneString();
				data["drone_parts"] = Calculator.GetDronePartsString();
				data["vip_event"] = Calculator.GetVIPEventName();
				data["vip_max_lvl"] = Calculator.GetMaxLevelInVIP().ToString();
				data["vip_max_award"] = Calculator.GetMaxAwardInVIP();
				data["vip_onboarding"] = Calculator.GetOnboardingVIPEventCompleted();
				data["events_participated"] = Calculator.GetParticipatedEvents();
				data["events_completed"] = Calculator.GetCompletedEvents();
			}

			return data;
		}

		/// <summary>
		/// The player's clan. "clan_id" is always there (empty out of a clan): the clan war events
		/// read it.
		/// </summary>
		public static Dictionary<string, string> GetDataGroupCPLST(bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			bool inClan = Env.clan != null && Env.clan.rules.IsInClan();
			data["clan_id"] = inClan ? Calculator.CreateClanId(Env.clan.rules.GetClanState()) : string.Empty;

			if (full)
			{
				data["clan_name"] = inClan ? Env.clan.rules.GetClanName() : string.Empty;
				data["clan_lvl"] = inClan ? Env.clan.rules.GetClanLevel().ToString() : string.Empty;
				data["clan_trophies"] = Calculator.GetClanTrophiesInSeason();
			}

			return data;
		}

		public static Dictionary<string, string> GetDataGroupBDS(bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["base"] = Calculator.BaseDefenseName();
			data["base_power"] = Calculator.BaseDefensePower().ToString();

			if (full)
			{
				data["base_nodes"] = Calculator.BaseDefenseNodeTotalCount();
				data["base_upgrades"] = Calculator.BaseDefenseUpgradesPerSession();
				data["base_spent"] = Calculator.BaseDefenseSpentPerSession();
			}

			return data;
		}

		#endregion

		#region Clan war and PvP

		public static Dictionary<string, string> GetDataGroupCUW(bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["war_id"] = Calculator.GetClanWarId();
			data["war_clan_id"] = Calculator.GetMyClanIdOnWar();
			data["opp_al_id"] = Calculator.GetClanWarOppClanId();
			data["opp_al_name"] = Calculator.GetClanWarOppClanName();
			data["opp_map"] = Calculator.GetClanWarOppMap();

			if (full)
			{
				data["utc_start"] = Calculator.GetClanWarStartTime();
				data["utc_end"] = Calculator.GetClanWarEndTime();
				data["clan_league"] = Calculator.GetClanWarLeague();
				data["clan_turn"] = Calculator.GetTurnsOnClanWar();
				data["wars_ttl"] = Calculator.GetMyPlayedTTLClanWars();
				data["wars_cons"] = Calculator.GetMyPlayedConsClanWars();
				data["opp_al_lvl"] = Calculator.GetClanWarOppLvl();
				data["opp_al_xp"] = Calculator.GetClanWarOppExp();
				data["opp_ttl_br"] = Calculator.GetClanWarOppTtlBr();
				data["opp_plc_br"] = Calculator.GetClanWarOppPlcBr();
				data["opp_trophies"] = Calculator.GetClanWarOppTrophies();
				data["opp_wwon"] = Calculator.GetClanWarOppWWON();
				data["mc_coords"] = Calculator.GetClanWarMyLastFightCoord();
				data["opp_trap_lvl"] = Calculator.GetClanWarMyLastFightOppTraps();
				data["opp_cell_br"] = Calculator.GetClanWarMyLastFightCellBridges();
			}

			return data;
		}

		public static Dictionary<string, string> GetDataGroupPVP(bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["opp_id"] = Calculator.GetOpponentID();
			data["opp_vp"] = Calculator.GetOpponentRating().ToString();
			data["revenge"] = Calculator.GetRevengeStatus().ToString();
			data["pvp_event"] = Calculator.GetLastPVPEventId();

			if (full)
			{
				data["opp_base_power"] = Calculator.OpponentBasePower().ToString();
				data["reward_vp"] = Calculator.GetPlayerRewardedVP().ToString();
				data["reward_ap"] = Calculator.GetPlayerRewardedAP().ToString();
				data["global_event_rank"] = Calculator.GetGlobalEventRank().ToString();
				data["clan_event_rank"] = Calculator.GetClanEventRank().ToString();
				data["bracket_event_rank"] = Calculator.GetBracketEventRank().ToString();
				data["bracket_id"] = Calculator.GetCurrentBracketEventUniqueBracketId();
				data["bracket_params"] = string.Join(",", Calculator.GetBracketEventBracketParams().ToArray());
			}

			return data;
		}

		#endregion

		#region Social, sessions and navigation

		/// <summary>
		/// The social ids; the social events put theirs over these.
		/// </summary>
		public static Dictionary<string, string> GetDataGroupSOC()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["socid1"] = string.Empty;
			data["socid2"] = string.Empty;
			return data;
		}

		public static Dictionary<string, string> GetDataGroupWUS()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["wus_guid"] = Calculator.GetWUS_USGUID();
			data["wus_nodes"] = Calculator.WeaponUpgradeNodeTotalCount().ToString();
			data["wus_upgrades"] = Calculator.WeaponUpgradeUpgradesPerSession();
			data["wus_spent"] = Calculator.WeaponUpgradeSpentPerSession();
			return data;
		}

		public static Dictionary<string, string> GetDataGroupNAV()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["nav_from"] = Calculator.GetOriginNavigation();
			data["nav_to"] = Calculator.GetDestinationNavigation();
			data["load_time"] = _gameLoadTime < 0f ? string.Empty : Mathf.RoundToInt(_gameLoadTime).ToString();
			return data;
		}

		public static Dictionary<string, string> GetDataGroupMB()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["mbox_type"] = Calculator.GetMBoxType();
			data["mbox_content"] = Calculator.GetMBoxContent();
			return data;
		}

		public static Dictionary<string, string> GetDataGroupPUSH()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["push_id"] = Calculator.GetPUSHContentID();
			data["push_text"] = Calculator.GetPUSHText();
			return data;
		}

		/// <summary>
		/// The A/B test group and the content the game runs with.
		/// </summary>
		public static Dictionary<string, string> GetDataGroupAB()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["ab_group"] = Env.ab_group ?? string.Empty;
			data["config_tag"] = Env.configTag ?? string.Empty;
			data["bundle_tag"] = Env.bundleTag ?? string.Empty;
			return data;
		}

		#endregion

		#region Economy, ads and purchases

		/// <summary>
		/// The economy event of the context: what item and currency moved which way. "full" adds
		/// the item's region and its sink guid.
		/// </summary>
		public static Dictionary<string, string> GetDataGroupECO(EconomyContext context, EconomyTransaction transaction, bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			string itemName = Calculator.GetItemName(context);
			data["transaction"] = transaction.ToString();
			data["item"] = string.IsNullOrEmpty(itemName) ? (context.itemId ?? string.Empty) : itemName;
			data["item_category"] = context.itemCategoryId ?? string.Empty;
			data["amt"] = context.itemAmount.ToString();
			data["currency"] = context.currencyAmount == 0 ? string.Empty : context.currencyType.ToString();
			data["currency_amt"] = context.currencyAmount.ToString();
			data["source"] = context.sourceName ?? string.Empty;

			if (full)
			{
				data["item_region"] = context.purchasedItemRef == null ? string.Empty : Calculator.GetItemRegion(context.purchasedItemRef);
				data["unique_id"] = string.IsNullOrEmpty(context.itemId) ? string.Empty : Calculator.GetSINK_GUID(context.itemId);
			}

			return data;
		}

		public static Dictionary<string, string> GetDataGroupAD(Calculator.ADContext context)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["ad_type"] = context.ad_type ?? string.Empty;
			data["campaign_id"] = context.campaign_id ?? string.Empty;
			data["conversion_award"] = context.conversion_award ?? string.Empty;
			data["conversion_revenue"] = context.conversion_revenue ?? string.Empty;
			data["freq_cap"] = context.freq_cap ?? string.Empty;
			data["ad_guid"] = context.ad_guid ?? string.Empty;
			return data;
		}

		public static Dictionary<string, string> GetDataGroupIAP(IAPContext context, bool full)
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			data["iap_pack"] = Calculator.IAPPack(context) ?? string.Empty;
			data["iap_type"] = Calculator.IAPType(context);
			data["iap_cost"] = Calculator.IAPCost(context).ToString();
			data["iap_origin"] = Calculator.IAPOrigin(context);
			data["fail_code"] = context.failed ? context.failCode.ToString() : string.Empty;

			if (full)
			{
				data["transaction_id"] = Calculator.IAPTransactionId(context) ?? string.Empty;
			}

			return data;
		}

		/// <summary>
		/// The video ads watched since the list was last cleared: their partners and guids, in the
		/// same order.
		/// </summary>
		public static Dictionary<string, string> GetDataGroupAW()
		{
			Dictionary<string, string> data = new Dictionary<string, string>();
			List<string> partners = new List<string>();
			List<string> guids = new List<string>();
			foreach (KeyValuePair<string, string> pair in Calculator.GetWatchedVideoPartners())
			{
				if (string.IsNullOrEmpty(pair.Key))
				{
					continue;
				}
				guids.Add(pair.Key);
				partners.Add(pair.Value);
			}
			data["aw_partners"] = string.Join(",", partners.ToArray());
			data["aw_guids"] = string.Join(",", guids.ToArray());
			return data;
		}

		#endregion
	}
}
