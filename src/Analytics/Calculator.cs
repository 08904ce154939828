/*
 * Records gameplay, economy, VIP-event and clan-war facts in PlayerPrefs keys and in three static
 * fields, then reads them back as values and formatted strings for analytics events. Hook methods
 * such as OnGameplayStarted, OnItemBought, SetVIPEventName and StartClanWar write counters and
 * snapshots. The getters resolve those keys, sometimes together with live game state, into labels
 * like "03_0012_<type>" or "003.001.000". ResetSessionParameters is meant to run at session start
 * and OnGameplayStarted at mission start, because the per-session and per-mission getters read
 * what those two methods reset. The special-mission type that OnGameplayStarted stores decides
 * which branch most mission getters take.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Zenmetor.ContractKiller3;
using zenmetor;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Analytics
{
    public static class Calculator
    {
        /// <summary>
        /// Names of the PlayerPrefs keys, so the values survive between sessions. Renaming a string
        /// leaves data already stored under the old name unreachable on existing installs.
        /// </summary>
        private const string LAST_PLAYED_MISSION = "last_played_mission";
        private const string LAST_PLAYED_PVE_MISSION = "last_played_pve_mission";
        private const string LAST_PLAYED_SPECIAL_MISSION_TYPE = "last_played_special_mission_type";
        private const string LAST_PLAYED_SPECIAL_MISSION_ID = "last_played_special_mission_id";
        private const string LAST_PLAYED_MISSION_IS_CHALLENGE = "last_played_mission_is_challenge";
        private const string LAST_PLAYED_MISSION_RESULT = "last_played_mission_result";
        private const string PVP_REVENGE = "pvp_revenge";
        private const string OPPONENT_BASE_POWER = "opponent_base_power";
        private const string OPPONENT_VICTORY_POINTS = "opponent_victory_points";
        private const string PLAYER_REWARD_VICTORY_POINTS = "player_reward_victory_points";
        private const string PLAYER_REWARD_ASSASSIN_POINTS = "player_reward_assassin_points";
        /// <summary>
        /// Counts base upgrades added in the session through BaseUpgradeWasAdded.
        /// BaseDefenseUpgradesPerSession formats this count.
        /// </summary>
        private const string BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH = "base_upgrades_per_session__will_be_finish";
        private const string BASE_UPGRADES_PER_SESSION_BEGINNING = "base_upgrades_per_session_beginning";
        private const string BASE_UPGRADES_PER_SESSION_END = "base_upgrades_per_session_end";
        private const string BASE_UPGRADES_PER_SESSION_FULL = "base_upgrades_per_session_full";
        /// <summary>
        /// Per-currency spend on base upgrades. OnItemBought adds the store price to these as an
        /// int.
        /// </summary>
        private const string BASE_SPENT_PER_SESSION_HC = "base_spent_per_session_hc";
		private const string BASE_SPENT_PER_SESSION_SC = "base_spent_per_session_sc";
        private const string BASE_SPENT_PER_SESSION_TC = "base_spent_per_session_tc";
        private const string BASE_SPENT_PER_SESSION_FC = "base_spent_per_session_fc";

        /// <summary>
        /// Weapon-upgrade counterparts of the base keys above. BeginUpgradeWithTimer,
        /// EndUpgradeWithTimer and OnItemBought fill them.
        /// </summary>
        private const string WU_UPGRADES_PER_SESSION_BEGINNING = "wu_upgrades_per_session_beginning";
        private const string WU_UPGRADES_PER_SESSION_END = "wu_upgrades_per_session_end";
        private const string WU_UPGRADES_PER_SESSION_FULL = "wu_upgrades_per_session_full";
        private const string WU_SPENT_PER_SESSION_HC = "wu_spent_per_session_hc";
        private const string WU_SPENT_PER_SESSION_SC = "wu_spent_per_session_sc";
        private const string WU_SPENT_PER_SESSION_TC = "wu_spent_per_session_tc";
        private const string WU_SPENT_PER_SESSION_FC = "wu_spent_per_session_fc";

        /// <summary>
        /// Per-mission counters. OnGameplayStarted zeroes them and the event hooks increment them.
        /// </summary>
        private const string ARMOR_DAMAGED_IN_MISSION = "armor_damaged_in_mission";
        private const string PLAYER_HEALTH_ON_MISSION_START = "player_health_on_mission_start";
        private const string PLAYER_HEALTH_IN_MISSION = "player_health_in_mission";
        /// <summary>
        /// Health lost in the current room. SetCurrentPlayerHealth adds to it, and PlayerFinishRoom
        /// moves it into the per-room string and zeroes it.
        /// </summary>
        private const string PLAYER_HEALTH_DECREASE_IN_ROOM = "player_health _decrease_in_room";
        /// <summary>
        /// Per-room health losses, each three digits wide, joined by dots.
        /// </summary>
        private const string PLAYER_HEALTH_BY_ROOMS_IN_MISSION = "player_health_by_rooms_in_mission";

        private const string KNIFES_USED_IN_MISSION = "knifes_used_in_mission";
        private const string EMP_USED_IN_MISSION = "emp_used_in_mission";
        private const string FRAG_USED_IN_MISSION = "frag_used_in_mission";
        private const string STICKY_USED_IN_MISSION = "sticky_used_in_mission";
        private const string MEDKITS_USED_IN_MISSION = "medkits_used_in_mission";
        private const string LAW_ROCKETS_USED_IN_MISSION = "law_rockets_used_in_mission";

        private const string NAVIGATION_FROM_SCREEN = "navigation_from_screen";
        private const string NAVIGATION_TO_SCREEN = "navigation_to_screen";

        /// <summary>
        /// Two comma lists kept index-aligned, so the n-th partner belongs to the n-th GUID.
        /// AddWatchingVideo appends to both and GetWatchedVideoPartners pairs them back up.
        /// </summary>
        private const string AD_VIDEO_WATCHED_PARTNERS = "ad_video_watched_partners";
        private const string AD_VIDEO_WATCHED_GUIDS = "ad_video_watched_guids";
        private const string MBOX_TYPE = "mbox_type";
        private const string MBOX_REWARD_CONTENT = "mbox_reward_content";
        /// <summary>
        /// Comma list of mail ids already reported. ResetSessionParameters mirrors it into
        /// _readedMessages.
        /// </summary>
        private const string READED_MAIL_LIST = "mail_readed_list";

        private const string WUS_USGUID = "wus_usguid";

        /// <summary>
        /// Id of the upgrade last marked as a speed-up. GetItemName compares purchases against it.
        /// </summary>
        private const string SPEED_UPGRADE_PREF = "speed_upgrade_pref";

        /// <summary>
        /// SetVIPEventName resets these to "0" each time the tracked event changes.
        /// </summary>
        private const string VIP_EVENT_TARGET_REWARD = "vip_event_target_reward";
        private const string VIP_EVENT_LAST_REWARD_LEVEL = "vip_event_last_reward_level";
        private const string VIP_EVENT_INITIAL_REWARD = "vip_event_initial_reward";
        private const string VIP_EVENT_CURRENT_REWARD = "vip_event_current_reward";        

        /// <summary>
        /// Comma lists of event ids. Each entry is appended after a comma, so a list started from
        /// empty begins with one.
        /// </summary>
        private const string VIP_EVENT_PARTICIPATED = "vip_event_participated";
        private const string VIP_EVENT_COMPLETED = "vip_event_completed";

        private const string VIP_EVENT_ONBOARD_COMPLETED = "vip_event_onboard_completed";

        /// <summary>
        /// Highest reward level and reward id for the current and the previous VIP event.
        /// SetVIPEventName shifts the current values into the previous ones.
        /// </summary>
        private const string VIP_EVENT_MAX_LEVEL = "vip_event_max_level";
        private const string VIP_EVENT_PREV_MAX_LEVEL = "vip_event_prev_max_level";
        private const string VIP_EVENT_MAX_AWARD = "vip_event_max_award";
        private const string VIP_EVENT_PREV_MAX_AWARD = "vip_event_prev_max_award";
        private const string VIP_EVENT_NAME = "vip_event_name";

        /// <summary>
        /// Last saved leaderboard ranks. A getter returns 0 when its rank was never saved.
        /// </summary>
        private const string GLOBAL_EVENT_RANK = "global_event_rank";
        private const string CLAN_EVENT_RANK = "clan_event_rank";

        private const string BRACKET_EVENT_RANK = "bracket_event_rank";

        /// <summary>
        /// Snapshot of the running clan war. StartClanWar writes it and FinishClanWar blanks it,
        /// while the played-count keys carry over between wars.
        /// </summary>
        private const string CLAN_WAR_ID = "analytic_clan_war_started_id";
        private const string CLAN_WAR_OPP_CLAN_ID = "analytic_clan_war_opp_clan_id";
        private const string CLAN_WAR_OPP_CLAN_NAME = "analytic_clan_war_opp_clan_name";
        private const string CLAN_WAR_OPP_MAP_ID = "analytic_clan_war_opp_map_id";
        private const string CLAN_WAR_OPP_LVL = "analytic_clan_war_opp_lvl";
        private const string CLAN_WAR_OPP_EXP = "analytic_clan_war_opp_exp";
        private const string CLAN_WAR_OPP_TROPHIES = "analytic_clan_war_opp_trophies";
        private const string CLAN_WAR_OPP_WWON = "analytic_clan_war_opp_wwon";
        private const string CLAN_WAR_MY_LAST_FIGHT_COORD = "analytic_clan_war_my_last_fight_coord";
        private const string CLAN_WAR_START_TIME = "analytic_clan_war_start_time";
        private const string CLAN_WAR_END_TIME = "analytic_clan_war_end_time";
        private const string CLAN_WAR_LEAGUE = "analytic_clan_war_league";
        private const string MY_CLAN_ID_ON_WAR = "analytic_my_clan_id_on_war";
        private const string MY_PLAYED_TTL_CLAN_WARS_COUNT = "analytic_my_played_ttl_clan_wars_count";
        private const string LAST_KNOWN_PLAYED_CLAN_WARS_COUNT = "analytic_last_known_played_clan_wars_count";
        private const string MY_PLAYED_CONS_CLAN_WARS_COUNT = "analytic_my_played_cons_clan_wars_count";
        private const string CLAN_TROPHIES_IN_SEASON = "analytic_clan_trophies_in_season";
        private const string MY_LAST_KNOWN_CLAN_ID = "analytic_my_last_known_clan_id";
        private const string TURNS_IN_CURRENT_CLAN_WAR = "analytic_turn_in_current_clan_war";
        private const string CLAN_WAR_OPP_TTL_BR = "analytic_clan_war_opp_ttl_br";
        private const string CLAN_WAR_OPP_PLC_BR = "analytic_clan_war_opp_plc_br";
        private const string CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS = "analytic_clan_war_my_last_fight_opp_traps";
        private const string CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES = "analytic_clan_war_my_last_fight_cell_bridges";

        /// <summary>
        /// In-memory copy of READED_MAIL_LIST for lookups. ResetSessionParameters rebuilds it and
        /// RegisterMail extends it.
        /// </summary>
        private static List<string> _readedMessages = new List<string>();
        /// <summary>
        /// Latest push payload in the form "id:text". It lives only in memory, so it is empty again
        /// after a restart.
        /// </summary>
        private static string _pushContent = string.Empty;
        /// <summary>
        /// Damage summed per enemy name for the current mission. OnGameplayStarted clears it,
        /// OnPlayerReceivedDamage fills it, and GetDamageDonePerEnemyInMission reads it.
        /// </summary>
        private static Dictionary<string, float> _damageDonePerEnemyInMission = new Dictionary<string, float>();

        public struct ADContext
        {
            public string ad_type;
            public string campaign_id;
            public string conversion_award;
            public string conversion_revenue;
            public string freq_cap;
            public string ad_guid;
        }

        public enum FindOpponentFailReason
        {
            BLOCKED,
            ONLINE,
            NOT_FOUND,
            NO_ENERGY,
            NOT_ENOUGH_MONEY
        }

        /// <summary>
        /// Starts the session's counters over. Upgrade begin, end and full counts and the hc, sc
        /// and tc spend go to 0, navigation and the WUS GUID are blanked, and the in-memory mail
        /// list is rebuilt from storage. If this does not run first, the previous session's counts
        /// carry over and IsKontagentAlreadyRegisterMail cannot see stored ids.
        /// </summary>
        public static void ResetSessionParameters()
        {
            ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_BEGINNING);
            ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_END);
            ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_FULL);
			ResetPlayerRefValue(BASE_SPENT_PER_SESSION_SC);
            ResetPlayerRefValue(BASE_SPENT_PER_SESSION_HC);
            ResetPlayerRefValue(BASE_SPENT_PER_SESSION_TC);

            ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_BEGINNING);
            ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_END);
            ResetPlayerRefValue(WU_UPGRADES_PER_SESSION_FULL);
            ResetPlayerRefValue(WU_SPENT_PER_SESSION_SC);
            ResetPlayerRefValue(WU_SPENT_PER_SESSION_HC);
            ResetPlayerRefValue(WU_SPENT_PER_SESSION_TC);

            SetStringPlayerRefValue(NAVIGATION_FROM_SCREEN, string.Empty);
            SetStringPlayerRefValue(NAVIGATION_TO_SCREEN, string.Empty);

            SetStringPlayerRefValue(WUS_USGUID, string.Empty);

            // A new list replaces the old one, so memory matches storage exactly. Empty pieces
            // from the split are skipped: "a,,b" loads as a and b, and an empty stored string
            // loads as an empty list.
            _readedMessages = new List<string>();
            string[] messages_list = GetStringPlayerRefValue(READED_MAIL_LIST).Split(",".ToCharArray());
            for (int i = 0; i < messages_list.Length; ++i)
            {
                if (!String.IsNullOrEmpty(messages_list[i]))
                {
                    _readedMessages.Add(messages_list[i]);
                }
            }

            ResetPlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
        }

        /// <summary>
        /// Adds the price to the spend counter of the matching currency, but only when the bought
        /// entity is a base upgrade or a weapon upgrade. Other items and other currencies change
        /// nothing. The long amount is cast to int before it is added.
        /// </summary>
        public static void OnItemBought(StoreItemRef storeItem, CountableItemType currency, long amount)
        {
            EntityRef item = storeItem.item;
            if (item is BaseUpgradeRef)
            {
                switch (currency)
                {
                    case CountableItemType.hc: IncreasePlayerRefValue(BASE_SPENT_PER_SESSION_HC, (int)amount); break;
                    case CountableItemType.sc: IncreasePlayerRefValue(BASE_SPENT_PER_SESSION_SC, (int)amount); break;
                    case CountableItemType.tc: IncreasePlayerRefValue(BASE_SPENT_PER_SESSION_TC, (int)amount); break;
                    case CountableItemType.fc: IncreasePlayerRefValue(BASE_SPENT_PER_SESSION_FC, (int)amount); break;
                    default: break;
                }
            }
            if (item is WeaponUpgradeRef)
            {
                switch (currency)
                {
                    case CountableItemType.hc: IncreasePlayerRefValue(WU_SPENT_PER_SESSION_HC, (int)amount); break;
                    case CountableItemType.sc: IncreasePlayerRefValue(WU_SPENT_PER_SESSION_SC, (int)amount); break;
                    case CountableItemType.tc: IncreasePlayerRefValue(WU_SPENT_PER_SESSION_TC, (int)amount); break;
                    case CountableItemType.fc: IncreasePlayerRefValue(WU_SPENT_PER_SESSION_FC, (int)amount); break;
                    default: break;
                }
            }
        }

        /// <summary>
        /// Counts one timed upgrade start. The flag chooses the weapon counter or the base counter.
        /// </summary>
        public static void BeginUpgradeWithTimer(bool isWeapon)
        {
            IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_BEGINNING : BASE_UPGRADES_PER_SESSION_BEGINNING);
        }

        /// <summary>
        /// Every finished timed upgrade raises the END counter. The FULL counter rises only when
        /// onCurrentSession is true.
        /// </summary>
        public static void EndUpgradeWithTimer(bool isWeapon, bool onCurrentSession)
        {
            IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_END : BASE_UPGRADES_PER_SESSION_END);
            if (onCurrentSession)
                IncreasePlayerRefValue(isWeapon ? WU_UPGRADES_PER_SESSION_FULL : BASE_UPGRADES_PER_SESSION_FULL);
        }

        public static void BaseUpgradeWasAdded()
        {
            IncreasePlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
        }

        /// <summary>
        /// Stored through SetLongValue, because PlayerPrefs has no long type. OpponentBasePower
        /// reads it back.
        /// </summary>
        public static void OnPVPStarted()
        {
            SetLongValue(OPPONENT_BASE_POWER, PrototypeGame.Mission.Power);
        }

        /// <summary>
        /// Stored as 1 or 0, and GetRevengeStatus returns that int.
        /// </summary>
        public static void SetRevenge(bool revenge)
        {
            PlayerPrefs.SetInt(PVP_REVENGE, revenge ? 1 : 0);
        }

        public static void SetOpponentVP(int vp)
        {
            PlayerPrefs.SetInt(OPPONENT_VICTORY_POINTS, vp);
        }

        /// <summary>
        /// A null reward stores 0 for both VP and AP.
        /// </summary>
        public static void SetPlayerPVPReward(RewardData reward)
        {
            SetPlayerPVP_VPReward(reward == null ? 0 : reward.VictoryPoints);
            PlayerPrefs.SetInt(PLAYER_REWARD_ASSASSIN_POINTS, reward == null ? 0 : reward.AP);
        }

        public static void SetPlayerPVP_VPReward(int vp)
        {
            PlayerPrefs.SetInt(PLAYER_REWARD_VICTORY_POINTS, vp);
        }

        /// <summary>
        /// Captures mission-scope state at mission start. The id comes from the running mission's
        /// ref, or from the game state's last played id when there is no ref. Only a mission with a
        /// ref that is not PvP, challenge or clan-war duel becomes the last PvE mission. The
        /// special type and id are rewritten on every call, to empty for ordinary missions, and
        /// IsSpecialMission later tests exactly that.
        /// </summary>
        public static void OnGameplayStarted()
        {
            string id = PrototypeGame.Mission.Ref == null ? Env.play.rules.gameState.LastPlayedMissionID : PrototypeGame.Mission.Ref.id;
            SetStringPlayerRefValue(LAST_PLAYED_MISSION, id);

            if (PrototypeGame.Mission.Ref != null && !PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsChallenge && !PrototypeGame.Mission.IsClanWarDuel)
            {
                SetStringPlayerRefValue(LAST_PLAYED_PVE_MISSION, id);
            }

            string special_mission_id = string.Empty;
            string special_mission_type = string.Empty;
            if (PrototypeGame.Mission.Ref != null)
            {
                // PvP and challenge both get type "pvp". The id joins the first room wave set's
                // room and node set with an underscore, so room R1 with node set N2 gives "R1_N2".
                if (PrototypeGame.Mission.IsPVP || PrototypeGame.Mission.IsChallenge) {
                    special_mission_id = PrototypeGame.Mission.Ref.room_wave_sets[0].Room + "_" + PrototypeGame.Mission.Ref.room_wave_sets[0].NodeSet;
                    special_mission_type = "pvp";
                }
                else if(PrototypeGame.Mission.IsClanWarDuel)
                {
                    // A clan-war duel gets "aw_aw_" followed by the rank of the defender in the
                    // walker's current cell, so rank 3 gives "aw_aw_3".
                    HexagonalFieldWalker<ClanWarsCellData> fieldWalker = Env.clan.warRules.GetFieldRules().cellDataWalker;
                    special_mission_id = "aw_aw_" + fieldWalker.currentCell.defender.rank;
                    special_mission_type = "aw";
                }
            }

            PlayerPrefs.SetString(LAST_PLAYED_SPECIAL_MISSION_TYPE, special_mission_type);
            PlayerPrefs.SetString(LAST_PLAYED_SPECIAL_MISSION_ID, special_mission_id);

            // The flag is 1 only when a mission ref exists and that mission is a challenge.
            PlayerPrefs.SetInt(LAST_PLAYED_MISSION_IS_CHALLENGE, PrototypeGame.Mission.Ref == null || !PrototypeGame.Mission.IsChallenge ? 0 : 1);
            // Restarting these counters here makes the *UsedInMission getters report this mission
            // alone.
            ResetPlayerRefValue(ARMOR_DAMAGED_IN_MISSION);

            ResetPlayerRefValue(KNIFES_USED_IN_MISSION);
            ResetPlayerRefValue(EMP_USED_IN_MISSION);
            ResetPlayerRefValue(FRAG_USED_IN_MISSION);
            ResetPlayerRefValue(STICKY_USED_IN_MISSION);
            ResetPlayerRefValue(MEDKITS_USED_IN_MISSION);
            ResetPlayerRefValue(LAW_ROCKETS_USED_IN_MISSION);

            // The running health and the start health both start at the equipped base's player
            // health, and the room data starts empty. SetCurrentPlayerHealth then measures drops
            // from this baseline.
            BaseDescriptor playerBase = Env.play.GetEquippedBaseDescriptor();
            SetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION, string.Empty);
            PlayerPrefs.SetFloat(PLAYER_HEALTH_IN_MISSION, playerBase.player_health);
            PlayerPrefs.SetInt(PLAYER_HEALTH_DECREASE_IN_ROOM, 0);
            PlayerPrefs.SetFloat(PLAYER_HEALTH_ON_MISSION_START, playerBase.player_health);

            _damageDonePerEnemyInMission.Clear();
        }

        /// <summary>
        /// The first hit from an enemy adds its key, and later hits add to the total. Hits of 5 and
        /// 7.5 from "x" leave 12.5.
        /// </summary>
        public static void OnPlayerReceivedDamage(string enemy, float damage)
        {
            if (!_damageDonePerEnemyInMission.ContainsKey(enemy))
            {
                _damageDonePerEnemyInMission.Add(enemy, damage);
                return;
            }
            _damageDonePerEnemyInMission[enemy] += damage;
        }

        public static void OnArmorDamaged()
        {
            IncreasePlayerRefValue(ARMOR_DAMAGED_IN_MISSION);
        }

        /// <summary>
        /// Counts one use for each of the six tracked item kinds. Any other type is ignored.
        /// </summary>
        public static void OnCountableConsumed(CountableItemType type)
        {
            switch (type)
            {
                case CountableItemType.knife: IncreasePlayerRefValue(KNIFES_USED_IN_MISSION); break;
                case CountableItemType.emp_grenade: IncreasePlayerRefValue(EMP_USED_IN_MISSION); break;
                case CountableItemType.frag_grenade: IncreasePlayerRefValue(FRAG_USED_IN_MISSION); break;
                case CountableItemType.sticky_grenade: IncreasePlayerRefValue(STICKY_USED_IN_MISSION); break;
                case CountableItemType.medkit: IncreasePlayerRefValue(MEDKITS_USED_IN_MISSION); break;
                case CountableItemType.law_rocket: IncreasePlayerRefValue(LAW_ROCKETS_USED_IN_MISSION); break;
                default: break;
            }
        }

        /// <summary>
        /// Stores the result's enum name only when the running mission is the game state's last
        /// played mission or a special mission is flagged. FailReason and GetLmout parse this name
        /// back into the enum.
        /// </summary>
        public static void OnObjectiveResult(ObjectiveResult result)
        {
            if (PrototypeGame.Mission != null)
            {
                if (Env.play.rules.gameState.LastPlayedMissionID == PrototypeGame.Mission.Ref.id || IsSpecialMission())
                {
                    SetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT, result.ToString());
                }
            }
        }

        public static int MonetizationCounter()
        {
            return Env.play.rules.gameState.PlayerData.IAPsPurchased;
        }

        /// <summary>
        /// Real money spent, times 100 and rounded, so 12.34 becomes 1234.
        /// </summary>
        public static int TotalIAPRevenueInCents()
        {
            return Mathf.RoundToInt(Env.play.rules.gameState.PlayerData.RealMoneySpent * 100f);
        }

        public static long HardCurrencyBalance()
        {
            return Env.play.rules.HardCurrency;
        }

        public static long SoftCurrencyBalance()
        {
            return Env.play.rules.SoftCurrency;
        }

        public static long ThirdCurrencyBalance()
        {
            return Env.play.rules.ThirdCurrency;
        }

        public static int PlayerLevel()
        {
            return Env.play.rules.GetPlayerLevel();
        }

        public static int PlayerExperience()
        {
            return Env.play.rules.GetPlayerExpNew(Env.play.rules.GetPlayerLevel(), Env.play.rules.GetPlayerLevelPercent());
        }

        /// <summary>
        /// The health OnGameplayStarted stored at mission start, or 0 before any mission.
        /// </summary>
        public static float PlayerHealth()
        {
            return PlayerPrefs.GetFloat(PLAYER_HEALTH_ON_MISSION_START, 0.0f);
        }

        public static float CurrentPlayerHealth()
        {
            return PlayerPrefs.GetFloat(PLAYER_HEALTH_IN_MISSION, 0.0f);
        }

        /// <summary>
        /// Stores the new health and adds only a positive drop, rounded, to the room loss. A rise
        /// is stored but never subtracted: with 100 stored, 85 adds 15, and a later 90 adds
        /// nothing.
        /// </summary>
        public static void SetCurrentPlayerHealth(int health)
        {
            float decrease = PlayerPrefs.GetFloat(PLAYER_HEALTH_IN_MISSION) - health;
            PlayerPrefs.SetFloat(PLAYER_HEALTH_IN_MISSION, health);
            if (decrease > 0)
            {
                IncreasePlayerRefValue(PLAYER_HEALTH_DECREASE_IN_ROOM, Mathf.RoundToInt(decrease));
            }
        }

        public static string PlayerRoomHealth()
        {
            return GetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION);
        }

        /// <summary>
        /// Closes a room. It appends the room loss as at least three digits, with a dot before
        /// every entry after the first, then zeroes the loss. Losses of 12 and then 0 give "012"
        /// and then "012.000".
        /// </summary>
        public static void PlayerFinishRoom()
        {
            string playerHealth = GetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION);
            playerHealth += (!string.IsNullOrEmpty(playerHealth) ? "." : string.Empty) + string.Format("{0:000}", GetPlayerRefValue(PLAYER_HEALTH_DECREASE_IN_ROOM));
            SetStringPlayerRefValue(PLAYER_HEALTH_BY_ROOMS_IN_MISSION, playerHealth);
            PlayerPrefs.SetInt(PLAYER_HEALTH_DECREASE_IN_ROOM, 0);
        }

        public static string BaseUnitSetID()
        {
            return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
        }

        public static int TimeInGame()
        {
            return Env.playTime.GetTimeInGame();
        }

        public static int TotalTimeInGame()
        {
            return Env.playTime.GetTotalTimeInGame(true);
        }

        /// <summary>
        /// Uses the running mission's ref when a special mission is flagged and a mission is
        /// running. Otherwise it uses the stored last played mission, and returns 0 when neither
        /// resolves.
        /// </summary>
        public static int MissionRoomNumber()
        {
            MissionRef mission = (IsSpecialMission() && PrototypeGame.Mission != null) ? PrototypeGame.Mission.Ref : GetLastPlayedMissionRef();
            return mission == null ? 0 : mission.room_wave_sets.Count;
        }

        /// <summary>
        /// Joins the room names of all wave sets with commas, so rooms A and B give "A,B". Returns
        /// "unknown" when no mission resolves.
        /// </summary>
        public static string MissionRoomName()
        {
            MissionRef mission = (IsSpecialMission() && PrototypeGame.Mission != null) ? PrototypeGame.Mission.Ref : GetLastPlayedMissionRef();
            if (mission == null)
            {
                return "unknown";
            }

            string room = string.Empty;
            for (int i = 0; i < mission.room_wave_sets.Count; i++)
            {
                if (i != 0)
                {
                    room += ",";
                }
                room += mission.room_wave_sets[i].Room;
            }

            return room;
        }

        /// <summary>
        /// A special mission returns its stored type ("pvp" or "aw"). Otherwise it returns the
        /// mission type's name, or "unknown" when no mission resolves.
        /// </summary>
        public static string GetLastPlayedMissionType()
        {
            MissionRef missionRef = GetLastPlayedMissionRef();
            if (IsSpecialMission())
            {
                return PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE);
            }
            else if (missionRef == null)
            {
                return "unknown";
            }

            return missionRef.mission_type.ToString();
        }

        /// <summary>
        /// A special mission returns its stored type here too. Endless missions give "en", and
        /// other missions give the chapter order padded to two digits, so 3 gives "03".
        /// </summary>
        public static string GetLastPlayedMissionTier()
        {
            MissionRef missionRef = GetLastPlayedMissionRef();
            if (IsSpecialMission())
            {
                return PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE);
            }
            else if (missionRef == null)
            {
                return "unknown";
            }

            if (missionRef.mission_type == MissionType.endless)
            {
                return "en";
            }

            return missionRef.chapter_ref.order.ToString("00");
        }

        /// <summary>
        /// Prefers the running mission's ref whenever PrototypeGame.Mission exists, whether or not
        /// a special mission is flagged.
        /// </summary>
        public static string GetLastPlayedMissionDifficulty()
        {
            MissionRef missionRef = (PrototypeGame.Mission != null) ? PrototypeGame.Mission.Ref : GetLastPlayedMissionRef();
            if (missionRef == null)
            {
                return "unknown";
            }

            return missionRef.difficulty;
        }

        /// <summary>
        /// A special mission returns the id built in OnGameplayStarted. Any other mission gets its
        /// id from GetMIDByMissionRef.
        /// </summary>
        public static string GetLastPlayedMissionID()
        {
            MissionRef missionRef = GetLastPlayedMissionRef();
            if (IsSpecialMission())
            {
                return PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_ID);
            }
            
            return GetMIDByMissionRef(missionRef);
        }

        /// <summary>
        /// Builds the analytics mission id. It checks in order for a null mission, a walled-garden
        /// bot, an endless mission, and then builds the regular "chapter_number_type" form. Chapter
        /// order 3 with id "Mission_12" gives "03_0012_&lt;type&gt;".
        /// </summary>
        public static string GetMIDByMissionRef(MissionRef mission)
        {
            if (mission == null)
            {
                return "unknown";
            }

            if (mission is PVPWalledGardenBotRef)
            {
                return "pvp_wg_bot";
            }

            // Endless ids carry the current server time as HHmm, so calls in different minutes
            // give different ids.
            if (mission.mission_type == MissionType.endless)
            {
                return "en_" + Env.serverTime.UtcNow.ToString("HHmm") + "_endless";
            }

            // TrimStart treats the characters of "Mission_" as a set to strip from the front, so
            // "Mission_12" becomes "12". If parsing throws, the exception is logged and the number
            // stays 0, which prints as "0000".
            int missionId = 0;
            try
            {
                missionId = int.Parse(mission.id.TrimStart("Mission_".ToCharArray()));
            }
            catch (Exception e)
            {
                Zenmetor.Crittercism.Crittercism.LogHandledException(e);
            }

            string missid = mission.chapter_ref.order.ToString("00") + "_" + missionId.ToString("0000") + "_" + mission.mission_type.ToString();
            return missid;
        }

		public static bool IsLastPlayedMissionChallenge()
		{
            // Any non-zero stored flag counts as a challenge.
            return !(PlayerPrefs.GetInt(LAST_PLAYED_MISSION_IS_CHALLENGE, 0) == 0);
		}

        /// <summary>
        /// Reads the game state's last played id, not the key OnGameplayStarted writes, and returns
        /// 0 when it does not resolve.
        /// </summary>
        public static int GetLastPlayedMissionProgress()
        {
            MissionRef missionRef = GetLastPlayedPVEMissionRef();
            return missionRef == null ? 0 : missionRef.mission_progress;
        }

        /// <summary>
        /// A special mission always reports level 200. Otherwise the level comes from the running
        /// mission's ref or the stored last mission, and is 0 when neither resolves.
        /// </summary>
        public static int GetLastPlayedMissionLevel()
        {
            MissionRef missionRef = (PrototypeGame.Mission != null) ? PrototypeGame.Mission.Ref : GetLastPlayedMissionRef();
            if (IsSpecialMission())
            {
                return 200;
            }

            return missionRef == null ? 0 : missionRef.mission_level;
        }

        /// <summary>
        /// Resolves the id OnGameplayStarted stored, and returns null when none is stored.
        /// </summary>
        private static MissionRef GetLastPlayedMissionRef()
        {
            string missionId = GetStringPlayerRefValue(LAST_PLAYED_MISSION);
            if (string.IsNullOrEmpty(missionId))
            {
                return null;
            }
            return Env.play.reference.Get<MissionRef>(missionId);
        }

        private static MissionRef GetLastPlayedPVEMissionRef()
        {
            string missionId = Env.play.rules.gameState.LastPlayedMissionID;
            if (string.IsNullOrEmpty(missionId))
            {
                return null;
            }
            return Env.play.reference.Get<MissionRef>(missionId);
        }

        /// <summary>
        /// Returns the stored result name only for an outcome that is not a victory. It returns
        /// empty when no mission resolves and none is special, when no result was recorded, or when
        /// ObjectiveController counts the result as a victory.
        /// </summary>
        public static string FailReason()
        {
            MissionRef missionRef = GetLastPlayedMissionRef();
            if (!IsSpecialMission() && missionRef == null)
            {
                return string.Empty;
            }

            string result = GetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT);
            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }

			if(ObjectiveController.IsVictory((ObjectiveResult)ObjectiveResult.Parse(typeof(ObjectiveResult), result)))
			{
				return string.Empty;
			}
			
            return result;
        }

        /// <summary>
        /// Works like FailReason, except that a victory returns "COMPLETED", so every recorded
        /// outcome gets a label.
        /// </summary>
        public static string GetLmout()
        {
            MissionRef missionRef = GetLastPlayedMissionRef();
            if (!IsSpecialMission() && missionRef == null)
            {
                return string.Empty;
            }

            string result = GetStringPlayerRefValue(LAST_PLAYED_MISSION_RESULT);
            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }

            if (ObjectiveController.IsVictory((ObjectiveResult)ObjectiveResult.Parse(typeof(ObjectiveResult), result)))
            {
                return "COMPLETED";
            }

            return result;
        }

        /// <summary>
        /// Resolves the last ordinary mission recorded by OnGameplayStarted, and returns null when
        /// none was recorded.
        /// </summary>
        public static MissionRef GetLastPVEMissionRef()
        {
            string missionId = GetStringPlayerRefValue(LAST_PLAYED_PVE_MISSION);
            if (string.IsNullOrEmpty(missionId))
            {
                return null;
            }
            return Env.play.reference.Get<MissionRef>(missionId);
        }

        public static string GetVersion()
        {
			return Zenmetor.UnityBuildSystem.BuildInfo.bundleVersion;
        }

        /// <summary>
        /// Keeps only the latest payload; each call replaces the previous one.
        /// </summary>
        public static void SavePushContent(string content)
        {
            _pushContent = content;
        }

        /// <summary>
        /// Takes the text before the first ':', so "42:Hello" gives "42". Split returns at least
        /// one element, so a payload with no colon comes back whole as the id.
        /// </summary>
        public static string GetPUSHContentID()
        {
            if (string.IsNullOrEmpty(_pushContent))
            {
                return string.Empty;
            }
            string[] strings;
            strings = _pushContent.Split(':');
            return strings.Length > 0 ? strings[0] : string.Empty;
        }

        /// <summary>
        /// Takes only the second segment: "7:a:b" gives "a", and a payload with no colon gives
        /// empty.
        /// </summary>
        public static string GetPUSHText()
        {
            if (string.IsNullOrEmpty(_pushContent))
            {
                return string.Empty;
            }
            string[] strings;
            strings = _pushContent.Split(':');
            return strings.Length > 1 ? strings[1] : string.Empty;
        }

        public static string IAPTransactionId(IAPContext context)
        {
            return context.transactionId;
        }

        public static string CurrentScreen()
        {
            return Utils.FindObjectOfType<ScreensManager>().GetCurrentScreenName();
        }

        public static string IAPOrigin(IAPContext context)
        {
            return context.origin.ToString();
        }

        /// <summary>
        /// Product id with the analytics prefix removed, or null when the context has no IAP.
        /// Replace removes every occurrence of the prefix, not only a leading one.
        /// </summary>
        public static string IAPPack(IAPContext context)
        {
            return context.iap == null ? null : context.iap.Get_product_id().Replace(Env.gameAnalytics.iapAnalyticPrefix, string.Empty);
        }

        /// <summary>
        /// Labels the purchase by what its store item grants. A currency gives its entity id in
        /// upper case, anything else gives "ITEM", and no IAP gives "OTHER".
        /// </summary>
        public static string IAPType(IAPContext context)
        {
            string result = "OTHER";

            if (context.iap == null)
            {
                return result;
            }

            StoreItemRef storeItemRef = Env.play.reference.Get<StoreItemRef>(context.iap.Get_store_item_id());
            EntityRef item = storeItemRef.item;

            if (item is CurrencyRef)
            {
                result = item.id.ToUpper();
            }
            else
            {
                result = "ITEM";
            }

            return result;
        }

        public static int IAPCost(IAPContext context)
        {
            // Default price in cents, so 4.99 gives 499. Returns 0 when there is no IAP.
            return context.iap == null ? 0 : Mathf.RoundToInt(context.iap.Get_default_price() * 100f);
        }

        /// <summary>
        /// Energy in single units: current energy, plus one per single recharger, plus a full bar
        /// per full recharger. Energy 3 with two single rechargers, one full recharger and max
        /// energy 10 gives 3 + 2 + 10 = 15.
        /// </summary>
        public static int Fuel()
        {
            int fuelAmount = Env.play.rules.GetEnergy();
            long rechargersAmount1 = Env.play.rules.GetCountableItemCount(CountableItem.id(CountableItemType.one_energy_recharger));
            long rechargersAmount2 = Env.play.rules.GetCountableItemCount(CountableItem.id(CountableItemType.full_energy_recharger));
            return fuelAmount + (int)rechargersAmount1 + (int)rechargersAmount2 * Env.play.rules.GetMaxEnergy();
        }


        public static long OpponentBasePower()
        {
            return GetLongValue(OPPONENT_BASE_POWER);
        }

        public static int GetRevengeStatus()
        {
            return GetPlayerRefValue(PVP_REVENGE);
        }

        /// <summary>
        /// Returns null outside an active duel.
        /// </summary>
        public static string GetOpponentID()
        {
            if (Env.play.rules.gameState.ActiveDuelData != null)
            {
                return Env.play.rules.gameState.ActiveDuelData.opponentId;
            }
            return null;
        }

        /// <summary>
        /// This getter and the two that follow return the stored value only while the game state
        /// has active duel data. Otherwise they return 0, even if a value is still stored.
        /// </summary>
        public static int GetOpponentRating()
        {            
            if (Env.play.rules.gameState.ActiveDuelData != null)
            {
                return PlayerPrefs.GetInt(OPPONENT_VICTORY_POINTS, 0);
            }
            return 0;
        }

        public static int GetPlayerRewardedVP()
        {
            if (Env.play.rules.gameState.ActiveDuelData != null)
            {
                return PlayerPrefs.GetInt(PLAYER_REWARD_VICTORY_POINTS, 0);
            }
            return 0;
        }

        public static int GetPlayerRewardedAP()
        {
            if (Env.play.rules.gameState.ActiveDuelData != null)
            {
                return PlayerPrefs.GetInt(PLAYER_REWARD_ASSASSIN_POINTS, 0);
            }
            return 0;
        }

        /// <summary>
        /// Returns three "[low,high]" ranges for the player's bracket: spent money, VP and
        /// parent-event AP. It gathers the brackets of the same special event. If any of them needs
        /// parent-event AP, it keeps only those whose parent is the last finished event. All three
        /// entries stay empty when no bracket is set or found.
        /// </summary>
        public static List<string> GetBracketEventBracketParams()
        {
            List<string> bracketParams = new List<string> { "", "", "" };
            if (!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId))
            {
                PVPEventBracketRef bracketRef = Env.play.reference.Find<PVPEventBracketRef>(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketRefId);
                if (bracketRef != null)
                {
                    List<PVPEventBracketRef> brackets = Env.play.reference.GetAll<PVPEventBracketRef>().Where(b => string.Equals(b.specialEventID, bracketRef.specialEventID)).ToList();
                    if (brackets.Find(b => b.minAPInParentEvent > 0) != null)
                    {
                        //the special event has events in the group
                        brackets.RemoveAll(b => !string.Equals(b.parentEventID, Env.play.rules.gameState.PlayerData.LastFinishedEventName));
                    }

                    // -1 means no higher threshold has been found yet. Each upper bound is the
                    // smallest threshold above the current bracket's, or "max" when there is none.
                    // With current minVP 100 and others 0, 100, 250 and 500, the result is
                    // "[100,250]".
                    float nextMinSpentMoney = -1;
                    int nextMinVP = -1;
                    int nextMinAPInParentEvent = -1;
                    for (int i = 0; i < brackets.Count; i++)
                    {                        
                        if (brackets[i].minVP > bracketRef.minVP)
                        {
                            if (nextMinVP < 0 || brackets[i].minVP < nextMinVP)
                            {
                                nextMinVP = brackets[i].minVP;
                            }
                        }
                        if (brackets[i].minSpentMoney > bracketRef.minSpentMoney)
                        {
                            if (nextMinSpentMoney < 0 || brackets[i].minSpentMoney < nextMinSpentMoney)
                            {
                                nextMinSpentMoney = brackets[i].minSpentMoney;
                            }
                        }
                        if (brackets[i].minAPInParentEvent > bracketRef.minAPInParentEvent)
                        {
                            if (nextMinAPInParentEvent < 0 || brackets[i].minAPInParentEvent < nextMinAPInParentEvent)
                            {
                                nextMinAPInParentEvent = brackets[i].minAPInParentEvent;
                            }
                        }
                    }

                    bracketParams[0] = string.Format("[{0},{1}]", bracketRef.minSpentMoney, nextMinSpentMoney > 0 ? nextMinSpentMoney.ToString() : "max");
                    bracketParams[1] = string.Format("[{0},{1}]", bracketRef.minVP, nextMinVP > 0 ? nextMinVP.ToString() : "max");
                    bracketParams[2] = string.Format("[{0},{1}]", bracketRef.minAPInParentEvent, nextMinAPInParentEvent > 0 ? nextMinAPInParentEvent.ToString() : "max");
                }
            }
            return bracketParams;
        }

        public static void SaveClanEventRank(int rank)
        {
            // Stores 0 instead of the rank unless a clan event or a clan season is active.
            PlayerPrefs.SetInt(CLAN_EVENT_RANK, !Env.clan.rules.HasActiveClanEvent() && !Env.clan.rules.HasActiveClanSeason() ? 0 : rank);
        }

        public static void SaveGlobalEventRank(int rank)
        {
            PlayerPrefs.SetInt(GLOBAL_EVENT_RANK, rank);
        }

        public static void SaveBracketEventRank(int rank)
        {
            PlayerPrefs.SetInt(BRACKET_EVENT_RANK, rank);
        }

        public static int GetClanEventRank()
        {
            return PlayerPrefs.GetInt(CLAN_EVENT_RANK, 0);
        }

        public static int GetGlobalEventRank()
        {
            return PlayerPrefs.GetInt(GLOBAL_EVENT_RANK, 0);
        }

        public static int GetBracketEventRank()
        {
            return PlayerPrefs.GetInt(BRACKET_EVENT_RANK, 0);
        }

        public static string GetCurrentBracketEventUniqueBracketId() {            
            string result = string.Empty;
            if(!string.IsNullOrEmpty(Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName))
            {
                result = Env.play.rules.gameState.PlayerData.CurrentBracketEventBracketName;
            }
            return result;
        }

        /// <summary>
        /// Stores the start under "current_&lt;id&gt;" as DateTime.ToString output, which follows
        /// the current culture.
        /// </summary>
        public static void StartPVPEvent(string event_id, DateTime start_date)
        {
            string key = "current_" + event_id;
            PlayerPrefs.SetString(key, start_date.ToString());
        }

        /// <summary>
        /// Copies the start text from "current_&lt;id&gt;" to "last_&lt;id&gt;", or copies empty if
        /// the event was never started. The "current_" key is left as it is.
        /// </summary>
        public static void FinishPVPEvent(string event_id)
        {
            string key = "current_" + event_id;
            string start_date = PlayerPrefs.GetString(key, string.Empty);
            key = "last_" + event_id;
            PlayerPrefs.SetString(key, start_date);
        }

        /// <summary>
        /// Joins the last finished event name with its stored start text, so event E gives
        /// "E_&lt;start text&gt;". Returns empty when no event has finished, and "E_" when no start
        /// was recorded.
        /// </summary>
        public static string GetLastPVPEventId()
        {
            string event_id = string.Empty;
            string last_event = Env.play.rules.gameState.PlayerData.LastFinishedEventName;
            if (!string.IsNullOrEmpty(last_event))
            {
                string date_part = PlayerPrefs.GetString("last_" + last_event, string.Empty);
                event_id = last_event + "_" + date_part;
            }
            return event_id;
        }

        public static string GetPlayerID()
        {
            return zenmetor.Gluon.Gluon.Instance.playerInfo.playerId;
        }

        public static string GetDronePartsString()
        {
            return string.Empty;
        }

        public static string GetDronesString()
        {
            return string.Empty;
        }

        public static string GetActiveDroneString()
        {
            return string.Empty;
        }

        /// <summary>
        /// Formats pairs as "id:count" joined by commas, in the dictionary's enumeration order.
        /// </summary>
        private static string DictionaryToString<T>(Dictionary<T, int> dict) where T : EntityRef
        {
            string result = string.Empty;
            foreach (KeyValuePair<T, int> pair in dict)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result += ",";
                }
                result += pair.Key.id + ":" + pair.Value;
            }
            return result;
        }

        /// <summary>
        /// Returns the star rating of the weapon behind the item. That is the weapon itself, or for
        /// a weapon craft part the weapon of its first linked store item. Every other case returns
        /// "undefine".
        /// </summary>
        public static string GetItemRegion(EntityRef itemRef)
        {
            string region = "undefine";
            if (itemRef != null)
            {
                PlayerWeaponRef weaponRef = null;
                if (itemRef is PlayerWeaponRef)
                {
                    weaponRef = itemRef as PlayerWeaponRef;
                }
                else if (itemRef is CraftPartRef && (itemRef as CraftPartRef).IsWeaponPart())
                {
                    StoreItemRef anyStoreRowRef = (itemRef as CraftPartRef).linkedStoreItems[0];
                    weaponRef = anyStoreRowRef.item as PlayerWeaponRef;
                }
                if (weaponRef != null)
                {
                    region = weaponRef.stars.ToString();
                }
            }
            return region;
        }

        public static string GetPayersString()
        {
            return MonetizationCounter() <= 0 ? "NONPAYERS" : "PAYERS";
        }

        /// <summary>
        /// Remembers which upgrade was bought as a speed-up, so GetItemName can label it.
        /// </summary>
        public static void SetSpeedUpgrade(UpgradeRef item)
        {
            SetStringPlayerRefValue(SPEED_UPGRADE_PREF, item.id);
        }

        /// <summary>
        /// Names an economy event by the purchased entity. A weapon upgrade is named after the main
        /// item and a base upgrade after itself, each with "_speedup" when it matches the
        /// remembered speed-up and "_up" otherwise, so "u1" gives "u1_up". Other items keep their
        /// item id, and a missing id or ref gives empty.
        /// </summary>
        public static string GetItemName(EconomyContext context)
        {
            if (string.IsNullOrEmpty(context.itemId) || context.purchasedItemRef == null)
            {
                return string.Empty;
            }

            bool itemToSpeedUpgrade = string.Equals(GetStringPlayerRefValue(SPEED_UPGRADE_PREF), context.purchasedItemRef.id);

            WeaponUpgradeRef weaponItem = context.purchasedItemRef as WeaponUpgradeRef;
            if (weaponItem != null)
            {
                return context.mainItemRef.id + (itemToSpeedUpgrade ? "_speedup" : "_up");
            }

            BaseUpgradeRef u = context.purchasedItemRef as BaseUpgradeRef;
            if (u != null)
            {
                return u.id + (itemToSpeedUpgrade ? "_speedup" : "_up");
            }

            return context.itemId;
        }

        /// <summary>
        /// Uses the raw item id as the PlayerPrefs key, so each item id holds one GUID and a new
        /// call replaces the old one.
        /// </summary>
        public static string CreateSINK_GUID(string itemId)
        {
            string key = GetRandomGUID();
            SetStringPlayerRefValue(itemId, key);
            return key;
        }

        public static void SetSINK_GUID(string itemId, string guid)
        {
            SetStringPlayerRefValue(itemId, guid);
        }

        public static string GetSINK_GUID(string itemId)
        {
            return GetStringPlayerRefValue(itemId);
        }

        public static string GetWeaponId(WeaponType weaponType)
        {
            // Checked first so that the equipped lookup below is only dereferenced when a weapon
            // exists.
            if (!HasWeaponOfType(weaponType))
            {
                return null;
            }

            return Env.play.rules.GetEquippedWeaponByType(weaponType).id;
        }

        public static string GetArmorId()
        {
            ArmorData armorData = Env.play.rules.gameState.Inventory.GetEquippedArmor();

            if (armorData == null)
            {
                return null;
            }

            return armorData.Id;
        }

        public static long GetCountableAmount(CountableItemType type)
        {
            return Env.play.rules.gameState.Inventory.GetCountableItemCount(CountableItem.id(type));
        }

        public static bool HasWeaponOfType(WeaponType weaponType)
        {
            return Env.play.rules.GetEquippedWeaponByType(weaponType) != null;
        }

        public static bool HasArmor()
        {
            return Env.play.rules.gameState.Inventory.GetEquippedArmor() != null;
        }

        public static int KnifesUsedInMission()
        {
            return GetPlayerRefValue(KNIFES_USED_IN_MISSION);
        }

        public static int EmpUsedInMission()
        {
            return GetPlayerRefValue(EMP_USED_IN_MISSION);
        }

        public static int FragUsedInMission()
        {
            return GetPlayerRefValue(FRAG_USED_IN_MISSION);
        }

        public static int StickyUsedInMission()
        {
            return GetPlayerRefValue(STICKY_USED_IN_MISSION);
        }

        public static int MedkitsUsedInMission()
        {
            return GetPlayerRefValue(MEDKITS_USED_IN_MISSION);
        }

        public static int RocksUsedInMission()
        {
            return GetPlayerRefValue(LAW_ROCKETS_USED_IN_MISSION);
        }

        /// <summary>
        /// Reports the enemy with the highest summed damage as "name_damage", with the damage
        /// truncated to int. {a: 10.7, b: 4} gives "a_10". The strict comparison keeps the first
        /// enemy enumerated on a tie, and an empty or all-zero map gives "none_0".
        /// </summary>
        public static string GetDamageDonePerEnemyInMission()
        {
            KeyValuePair<string, float> mostDamageEnemy = new KeyValuePair<string, float>("none", 0);
            foreach (KeyValuePair<string, float> pair in _damageDonePerEnemyInMission)
            {
                if (mostDamageEnemy.Value < pair.Value)
                {
                    mostDamageEnemy = pair;
                }
            }

            string damageDoneString = mostDamageEnemy.Key + "_" + (int)mostDamageEnemy.Value;
            return damageDoneString;
        }

        /// <summary>
        /// One count per distinct upgrade type that is not hidden, four digits wide and joined by
        /// dots, in order of first appearance. Counts 3 and 12 give "0003.0012".
        /// </summary>
        public static string GetWeaponUpgradeString(PlayerWeaponDescriptor weapon)
        {
            List<WeaponUpgradeRef> WeaponUpgradeTypeList = weapon.WeaponRef.upgrades;
            IEnumerable<WeaponUpgradeRef> weaponUpgrades = WeaponUpgradeTypeList.Where(u => !Env.play.IsUpgradeHidden(u));
            List<UpgradeType> types = weaponUpgrades.Select(u => u.parameter_id).Distinct().ToList();

            string upgradeString = string.Empty;
            for (int i = 0; i < types.Count; i++)
            {
                upgradeString += (!string.IsNullOrEmpty(upgradeString) ? "." : string.Empty) + string.Format("{0:0000}", weapon.GetUpgradesCount(types[i]));
            }
            return upgradeString;
        }

        /// <summary>
        /// Returns null when no weapon of that type is equipped or Env.player is null.
        /// </summary>
        public static PlayerWeaponDescriptor GetWeapon(WeaponType weaponType)
        {
            string weaponId = GetWeaponId(weaponType);
            if (string.IsNullOrEmpty(weaponId))
                return null;

            if (Env.player == null)
                return null;

            return Env.player.GetWeapon(weaponId);
        }

        /// <summary>
        /// Moves the previous destination into the origin before storing the new destination. Going
        /// to A and then B leaves origin A and destination B.
        /// </summary>
        public static void SetNavigation(string toScreen)
        {
            SetStringPlayerRefValue(NAVIGATION_FROM_SCREEN, GetDestinationNavigation());
            SetStringPlayerRefValue(NAVIGATION_TO_SCREEN, toScreen);
        }

        public static void SetOnboardingVIPEventCompleted(bool completed)
        {
            PlayerPrefs.SetInt(VIP_EVENT_ONBOARD_COMPLETED, Convert.ToInt32(completed));
        }

        /// <summary>
        /// Returns "1" or "0"; a key that was never set reads as "0".
        /// </summary>
        public static string GetOnboardingVIPEventCompleted()
        {
            return PlayerPrefs.GetInt(VIP_EVENT_ONBOARD_COMPLETED).ToString();
        }

        public static void SetMaxLevelInVIP(int lvl)
        {
            PlayerPrefs.SetInt(VIP_EVENT_MAX_LEVEL, Convert.ToInt32(lvl));
         }

        public static int GetMaxLevelInVIP()
        {
            return PlayerPrefs.GetInt(VIP_EVENT_MAX_LEVEL);
        }  

        public static void SetMaxLevelInPrevVIP(int lvl)
        {
            PlayerPrefs.SetInt(VIP_EVENT_PREV_MAX_LEVEL, Convert.ToInt32(lvl));
        }

        public static int GetMaxLevelInPrevVIP()
        {
            return PlayerPrefs.GetInt(VIP_EVENT_PREV_MAX_LEVEL);
        }  

        public static void SetMaxAwardInVIP(string award) 
        {
            SetStringPlayerRefValue(VIP_EVENT_MAX_AWARD, award);
        }

        public static string GetMaxAwardInVIP()
        {
            return GetStringPlayerRefValue(VIP_EVENT_MAX_AWARD);
        }

        public static void SetMaxAwardInPrevVIP(string award)
        {
            SetStringPlayerRefValue(VIP_EVENT_PREV_MAX_AWARD, award);
        }

        public static string GetMaxAwardInPrevVIP()
        {
            return GetStringPlayerRefValue(VIP_EVENT_PREV_MAX_AWARD);
        }

        public static void SetCompletedEvents(string events)
        {
            SetStringPlayerRefValue(VIP_EVENT_COMPLETED, events);
        }

        public static string GetCompletedEvents()
        {
            return GetStringPlayerRefValue(VIP_EVENT_COMPLETED);
        }

        public static void SetParticipatedEvents(string events)
        {
            SetStringPlayerRefValue(VIP_EVENT_PARTICIPATED, events);
        }

        public static string GetParticipatedEvents()
        {
            return GetStringPlayerRefValue(VIP_EVENT_PARTICIPATED);
        }

        /// <summary>
        /// Records a claimed VIP reward as the current maximum. If no event name is stored, the
        /// current VIP event is adopted through SetVIPEventName, and the call returns when there is
        /// none. After the level and reward id are stored, the event's rewards are sorted by
        /// hc_goal. If the stored reward is the one with the highest goal, the event counts as
        /// completed.
        /// </summary>
        public static void SetVIPEventReward(VIPEventRewardRef rew)
        {
            string eventName = GetStringPlayerRefValue(VIP_EVENT_NAME);
            VIPEventRef vipEvent = Env.play.rules.RefreshAndGetCurrentVIPEvent();

            if (string.IsNullOrEmpty(eventName))
            {
                if (vipEvent != null)
                {
                    SetVIPEventName(vipEvent.id);
                }
                else
                {
                    return;
                }
            }

            // Read again because SetVIPEventName may have just written the name.
            eventName = GetStringPlayerRefValue(VIP_EVENT_NAME);
            SetMaxLevelInVIP(rew.level);
            SetMaxAwardInVIP(rew.id);

            List<VIPEventRewardRef> rews = Env.play.reference.Get<VIPEventRef>(eventName).rewards;
            // List.Sort reorders the list returned by the reference lookup in place.
            rews.Sort((VIPEventRewardRef a, VIPEventRewardRef b) => { return a.hc_goal.CompareTo(b.hc_goal); });
  
            if (rews[rews.Count - 1].id == GetMaxAwardInVIP())
            {
                // The entry is appended after a comma, so an empty list plus event E gives ",E".
                SetCompletedEvents(GetCompletedEvents() + "," + eventName);                              
            }
        }

        public static string GetVIPEventName()
        {
            return GetStringPlayerRefValue(VIP_EVENT_NAME);
        }

        /// <summary>
        /// Deletes only the name; the per-event values stay until the next SetVIPEventName.
        /// </summary>
        public static void RemoveVIPEventName()
        {
            PlayerPrefs.DeleteKey(VIP_EVENT_NAME);
        }

        /// <summary>
        /// Switches the tracked VIP event, and does nothing when the id is unchanged. Otherwise an
        /// autorun previous event marks onboarding complete, and a non-empty new id joins the
        /// participated list. The current max level and award then move to the previous slots, the
        /// current reward fields drop to "0", and the new name is stored. An empty id still runs
        /// the shift and leaves the name empty.
        /// </summary>
        public static void SetVIPEventName(string id)
        {
            string eventName = GetStringPlayerRefValue(VIP_EVENT_NAME);
            if (eventName != id)
            {
                if (!String.IsNullOrEmpty(eventName))
                {
                    VIPEventRef lastOne = Env.play.reference.Find<VIPEventRef>(eventName);
                    if (lastOne != null && lastOne.autorun)
                    {
                        SetOnboardingVIPEventCompleted(true);
					}
                }

                if (!String.IsNullOrEmpty(id))
                {
                    SetParticipatedEvents(GetParticipatedEvents() + "," + id);
                }

                SetMaxLevelInPrevVIP(GetMaxLevelInVIP());
                SetMaxLevelInVIP(0);
                // Keeps only the text after the last '_', so "vip_reward_5" gives "5". An id
                // without '_' is kept whole.
                SetMaxAwardInPrevVIP(GetMaxAwardInVIP().Split('_').Last());
                SetMaxAwardInVIP("0");                
                SetVIPEventTargetReward("0");
                SetVIPEventCurrentReward("0");
                SetVIPEventInitialReward("0");
                SetVIPEventLastRewardLevel("0");                
                SetStringPlayerRefValue(VIP_EVENT_NAME, id);
            }
        }

        public static void SetVIPEventTargetReward(string id)
        {
            SetStringPlayerRefValue(VIP_EVENT_TARGET_REWARD, id);
        }

        public static void SetVIPEventCurrentReward(string id)
        {
            SetStringPlayerRefValue(VIP_EVENT_CURRENT_REWARD, id);
        }

        public static void SetVIPEventInitialReward(string id)
        {
            SetStringPlayerRefValue(VIP_EVENT_INITIAL_REWARD, id);
        }

        public static void SetVIPEventLastRewardLevel(string id)
        {
            SetStringPlayerRefValue(VIP_EVENT_LAST_REWARD_LEVEL, id);
        }

        public static string GetVIPEventLastRewardLevel()
        {
            return GetStringPlayerRefValue(VIP_EVENT_LAST_REWARD_LEVEL);
        }

        public static string GetVIPEventTargetReward()
        {
            return GetStringPlayerRefValue(VIP_EVENT_TARGET_REWARD);
        }

        public static string GetVIPEventInitialReward()
        {
            return GetStringPlayerRefValue(VIP_EVENT_INITIAL_REWARD);
        }

        public static string GetVIPEventCurrentReward()
        {
            return GetStringPlayerRefValue(VIP_EVENT_CURRENT_REWARD);
        }

        public static string GetOriginNavigation()
        {
            return GetStringPlayerRefValue(NAVIGATION_FROM_SCREEN);
        }

        public static string GetDestinationNavigation()
        {
            return GetStringPlayerRefValue(NAVIGATION_TO_SCREEN);
        }

        /// <summary>
        /// Each call replaces both the stored type and the stored content.
        /// </summary>
        public static void SetMBox(string item_type, string content)
        {
            PlayerPrefs.SetString(MBOX_TYPE, item_type);
            PlayerPrefs.SetString(MBOX_REWARD_CONTENT, content);
        }

        public static string GetMBoxType()
        {
            return PlayerPrefs.GetString(MBOX_TYPE);
        }

        public static string GetMBoxContent()
        {
            return PlayerPrefs.GetString(MBOX_REWARD_CONTENT);
        }

        /// <summary>
        /// Three-digit levels of the player-health, AI and sentry-gun base upgrades. A level is the
        /// upgrade's parent_levels_count plus one, or 0 when the upgrade is not installed. Economy
        /// upgrades are skipped before any ref lookup. Parent counts 2 and 0 with no sentry gun
        /// give "003.001.000".
        /// </summary>
        public static string BaseDefenseNodeTotalCount()
        {
            int baseHealth = 0;
            int aiLevel = 0;
            int sentryGunLevel = 0;

            foreach (KeyValuePair<UpgradeType, string> pair in InventoryUtils.GetBaseUpgrades(Env.play.rules.gameState.Inventory))
            {
                if (pair.Key == UpgradeType.base_parameter_economy)
                    continue;

                BaseUpgradeRef upgradeRef = Env.play.reference.Get<BaseUpgradeRef>(pair.Value);
                switch (pair.Key)
                {
                    case UpgradeType.base_parameter_player_health:
                        baseHealth = upgradeRef.parent_levels_count + 1;
                        break;

                    case UpgradeType.base_parameter_ai_level:
                        aiLevel = upgradeRef.parent_levels_count + 1;
                        break;

                    case UpgradeType.base_parameter_sentry_gun_level:
                        sentryGunLevel = upgradeRef.parent_levels_count + 1;
                        break;

                    default:
                        break;
                }
            }

            return string.Format("{0:000}.{1:000}.{2:000}", baseHealth, aiLevel, sentryGunLevel);
        }

        public static string BaseDefenseName()
        {
            return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
        }

        public static long BaseDefensePower()
        {
            BaseUnitSetRef baseUnitRef = Env.play.reference.Get<BaseUnitSetRef>(Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet());
            return Env.play.GetPower(baseUnitRef);
        }

        /// <summary>
        /// Formats the pending count n as n, n + 1 and 1, each three digits wide, so 2 gives
        /// "002.003.001".
        /// </summary>
        public static string BaseDefenseUpgradesPerSession()
        {
            float upgradesInSession = GetPlayerRefValue(BASE_UPGRADES_PER_SESSION_WILL_BE_FINISH);
            return string.Format("{0:000}.{1:000}.{2:000}", upgradesInSession, upgradesInSession + 1, 1);
        }

        /// <summary>
        /// Six-digit hc, sc and tc spend on base upgrades, so 50 hc alone gives
        /// "000050.000000.000000".
        /// </summary>
        public static string BaseDefenseSpentPerSession()
        {
            return string.Format("{0:000000}.{1:000000}.{2:000000}",
                GetPlayerRefValue(BASE_SPENT_PER_SESSION_HC),
                GetPlayerRefValue(BASE_SPENT_PER_SESSION_SC),
                GetPlayerRefValue(BASE_SPENT_PER_SESSION_TC));
        }

        public static int ArmorDamagedInMission()
        {
            return GetPlayerRefValue(ARMOR_DAMAGED_IN_MISSION);
        }

        /// <summary>
        /// A new GUID replaces any earlier one.
        /// </summary>
        public static void SetWUS_USGUID()
        {
            SetStringPlayerRefValue(WUS_USGUID, GetRandomGUID());
        }

        public static void ClearWUS_USGUID()
        {
            SetStringPlayerRefValue(WUS_USGUID, string.Empty);
        }

        public static string GetWUS_USGUID()
        {
            return GetStringPlayerRefValue(WUS_USGUID);
        }

        /// <summary>
        /// Adds parent_levels_count plus one for every upgrade installed on every owned weapon.
        /// Upgrades with parent counts 2 and 0 add 3 + 1 = 4.
        /// </summary>
        public static int WeaponUpgradeNodeTotalCount()
        {
            int count = 0;
            foreach (string weapon in Env.play.rules.gameState.Inventory.GetAllWeapons())
            {
                foreach (KeyValuePair<UpgradeType, string> pair in Env.play.rules.gameState.Inventory.GetUpgrades(weapon))
                {
                    WeaponUpgradeRef upgradeRef = Env.play.reference.Get<WeaponUpgradeRef>(pair.Value);
                    count += (upgradeRef.parent_levels_count + 1);
                }
            }
            return count;
        }

        public static string WeaponUpgradeUpgradesPerSession()
        {
            // Weapon-upgrade begin, end and full counts for the session, each three digits wide,
            // for example "002.001.001".
            return string.Format("{0:000}.{1:000}.{2:000}",
                GetPlayerRefValue(WU_UPGRADES_PER_SESSION_BEGINNING),
                GetPlayerRefValue(WU_UPGRADES_PER_SESSION_END),
                GetPlayerRefValue(WU_UPGRADES_PER_SESSION_FULL));
        }

        public static string WeaponUpgradeSpentPerSession()
        {
            return string.Format("{0:000000}.{1:000000}.{2:000000}",
                GetPlayerRefValue(WU_SPENT_PER_SESSION_HC),
                GetPlayerRefValue(WU_SPENT_PER_SESSION_SC),
                GetPlayerRefValue(WU_SPENT_PER_SESSION_TC));
        }

        /// <summary>
        /// Appends to both lists together, so the n-th partner stays matched to the n-th GUID.
        /// </summary>
        public static void AddWatchingVideo(AD_Partners partnerVideo, string guid)
        {
            string video_list = GetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS);
            video_list += (string.IsNullOrEmpty(video_list) ? string.Empty : ",") + partnerVideo.ToString();
            SetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS, video_list);

            string guid_list = GetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS);
            guid_list += (string.IsNullOrEmpty(guid_list) ? string.Empty : ",") + guid;
            SetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS, guid_list);
        }

        /// <summary>
        /// Pairs the two lists back into a GUID-to-partner map, matching by index up to the shorter
        /// list. A repeated GUID keeps its last partner. If anything throws, the error is logged
        /// with both list lengths and their first two elements, and the entries built so far are
        /// returned.
        /// </summary>
        public static Dictionary<string, string> GetWatchedVideoPartners()
        {
            Dictionary<string, string> partnersAndGuid = new Dictionary<string, string>();
            string[] partners = null;
            string[] guids = null;
            int length = -1;
            try
            {
                partners = GetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS).Split(",".ToCharArray());
                guids = GetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS).Split(",".ToCharArray());
                length = Mathf.Min(partners.Length, guids.Length);
                for (int i = 0; i < length; i++)
                {
                    partnersAndGuid[guids[i]] = partners[i];
                }
            }
            catch (Exception e)
            {
                string mistake = CombineErrorMessage(partners, "partners");
                mistake += CombineErrorMessage(guids, "guid");
                mistake += string.Format(" : min length = {0}", length);
                mistake = e.Message + mistake;
                AnaliticException exception = new AnaliticException(mistake, e);
                Zenmetor.Crittercism.Crittercism.LogHandledException(exception);
            }
            return partnersAndGuid;
        }

        /// <summary>
        /// Describes an array for the log message by its length and up to two elements, or marks it
        /// as null.
        /// </summary>
        private static string CombineErrorMessage(string[] element, string name)
        {
            string result = string.Empty;
            if (element != null)
            {
                result += string.Format(" : {0} length = {1}", name, element.Length);
                for (int i = 0; i < element.Length && i < 2; i++)
                {
                    result += string.Format(" : element_{0} = {1}", i, element[i]);
                }
            }
            else
            {
                result += " : " + name + "= null";
            }
            return result;
        }

        public static void ClearWatchVideoList()
        {
            SetStringPlayerRefValue(AD_VIDEO_WATCHED_PARTNERS, string.Empty);
            SetStringPlayerRefValue(AD_VIDEO_WATCHED_GUIDS, string.Empty);
        }

        public static void SetCVAOfferGUID(string offerType, string guid)
        {
            // The key is the offer type with "offer" appended, so "daily" uses "dailyoffer".
            SetStringPlayerRefValue(offerType + "offer", guid);
        }

        public static string GetCVAOfferGUID(string offerType)
        {
            return GetStringPlayerRefValue(offerType + "offer");
        }

        /// <summary>
        /// Updates both memory and the stored list. A repeated id is appended again rather than
        /// skipped.
        /// </summary>
        public static void RegisterMail(string mailId)
        {
            _readedMessages.Add(mailId);
            string messages_list = GetStringPlayerRefValue(READED_MAIL_LIST);
            messages_list += (!String.IsNullOrEmpty(messages_list) ? "," : String.Empty) + mailId;
            SetStringPlayerRefValue(READED_MAIL_LIST, messages_list);
        }

        /// <summary>
        /// Checks only the in-memory list, which holds stored ids only after ResetSessionParameters
        /// has loaded them.
        /// </summary>
        public static bool IsKontagentAlreadyRegisterMail(string mailId)
        {
            return _readedMessages.Contains(mailId);
        }

        /// <summary>
        /// Seconds since a UTC time. A time in the future gives 0 rather than a negative value.
        /// </summary>
        public static double GetSpentSeconds(DateTime dateTimeFrom)
        {
            double interval = 0;
            DateTime now = DateTime.UtcNow;

            if (dateTimeFrom <= now)
            {
                interval = (DateTime.UtcNow - dateTimeFrom).TotalSeconds;
            }

            return interval;
        }

        /// <summary>
        /// Convert.ToInt32 rounds halves to the even neighbour, so 2.5 gives 2. A value it rejects,
        /// such as one beyond the int range, is logged and -1 is returned.
        /// </summary>
        public static int Round(double seconds)
        {
            int result = -1;
            try
            {
                result = Convert.ToInt32(seconds);
            }
            catch (Exception e)
            {
                Zenmetor.Crittercism.Crittercism.LogHandledException(e);
            }

            return result;
        }

        /// <summary>
        /// Buckets seconds into "from:to" ranges taken from the table. 7 is the first value below
        /// 10, so it gives "5:10", and 2 gives "2:5". Negative values fall into "0:2", and 300 or
        /// more gives "300+".
        /// </summary>
        public static string GetTimeInterval(double seconds)
        {
            string timeIntervalCode = null;
            int[] intervals = { 0, 2, 5, 10, 30, 60, 120, 180, 240, 300 };
            for (int i = 1; i < intervals.Length; i++)
            {
                int secondsFrom = intervals[i - 1];
                int secondsTo = intervals[i];
                if (seconds < secondsTo)
                {
                    timeIntervalCode = string.Format("{0}:{1}", secondsFrom, secondsTo);
                    break;
                }
            }

            if (string.IsNullOrEmpty(timeIntervalCode))
            {
                timeIntervalCode = string.Format("{0}+", intervals[intervals.Length - 1]);
            }

            return timeIntervalCode;
        }

        /// <summary>
        /// Maps the connection status to a label. Any status not listed falls back to its enum
        /// name.
        /// </summary>
        public static string GetNetworkType()
        {
            string networkType = null;

            switch (Zenmetor.Platform.Networking.connectionStatus)
            {
            case Zenmetor.Platform.Networking.InternetConnectionStatus.Offline:
                networkType = "Offline";
                break;

            case Zenmetor.Platform.Networking.InternetConnectionStatus.Unknown:
                networkType = "Unknown";
                break;

            case Zenmetor.Platform.Networking.InternetConnectionStatus.WWAN:
                networkType = "Cell";
                break;

            case Zenmetor.Platform.Networking.InternetConnectionStatus.WiFi:
                networkType = "Wi-Fi";
                break;

            default:
                networkType = Zenmetor.Platform.Networking.connectionStatus.ToString();
                break;
            }

            return networkType;
        }

        /// <summary>
        /// Returns empty for a null clan; otherwise it builds the id from the clan's name and
        /// creation time.
        /// </summary>
        public static string CreateClanId(ClanState clanState)
        {
            if (clanState == null)
            {
                return string.Empty;
            }
            return Calculator.CreateClanId(clanState.name, clanState.creation_time);
        }

        /// <summary>
        /// creation_time counts milliseconds since the Unix epoch in UTC. The result is
        /// "&lt;name&gt;:yyyyMMdd" for that day, so clans with the same name created on different
        /// days get different ids.
        /// </summary>
        public static string CreateClanId(string clanName, Int64 creation_time)
        {
            var universityStart = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
            DateTime creationDate = universityStart.AddMilliseconds(creation_time);
            string date = creationDate.ToString("yyyyMMdd");
            string clanId = clanName + ":" + date;
            return clanId;
        }

        public static void SetClanSeasonTrophies(string trophies)
        {
            SetStringPlayerRefValue(CLAN_TROPHIES_IN_SEASON, trophies);
        }

        public static string GetClanTrophiesInSeason()
        {
            return GetStringPlayerRefValue(CLAN_TROPHIES_IN_SEASON);
        }

        public static string GetMyClanIdOnWar()
        {
            return GetStringPlayerRefValue(MY_CLAN_ID_ON_WAR);
        }

        public static string GetClanWarId()
        {
            return GetStringPlayerRefValue(CLAN_WAR_ID);
        }

        public static string GetClanWarOppClanId()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_ID);
        }

        public static string GetClanWarOppClanName()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_NAME);
        }

        public static string GetClanWarOppMap()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_MAP_ID);
        }

        public static string GetClanWarOppLvl()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_LVL);
        }

        public static string GetClanWarOppTtlBr()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_TTL_BR);
        }

        public static string GetClanWarOppPlcBr()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_PLC_BR);
        }

        public static string GetClanWarOppExp()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_EXP);
        }

        public static void SetClanWarOppTrophies(string trophies)
        {
            SetStringPlayerRefValue(CLAN_WAR_OPP_TROPHIES, trophies);
        }

        public static string GetClanWarOppTrophies()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_TROPHIES);
        }

        public static string GetClanWarOppWWON()
        {
            return GetStringPlayerRefValue(CLAN_WAR_OPP_WWON);
        }

        public static string GetClanWarMyLastFightCoord()
        {
            return GetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_COORD);
        }

        public static void SetClanWarMyLastFightCoord(Coord coord)
        {
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_COORD, coord.ToString());
        }

        public static string GetClanWarMyLastFightOppTraps()
        {
            return GetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS);
        }

        /// <summary>
        /// Resolves each non-empty activated trap id to its ref and looks its level up in
        /// trapsLevels. TryGetValue leaves 0 for a missing id, and GetStringTrapsLevels then drops
        /// traps at level 0.
        /// </summary>
        public static void SetClanWarMyLastFightOppTraps(Dictionary<string, int> trapsLevels, List<string> activated)
        {
            List<TrapRef> trapRefs = new List<TrapRef>();
            activated.ForEach(t => { if (!string.IsNullOrEmpty(t)) trapRefs.Add(Env.play.reference.Get<TrapRef>(t)); });
            Func<TrapRef, int> funcGetLevel = (trap) => { int level = 0; trapsLevels.TryGetValue(trap.id, out level); return level;};

            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, GetStringTrapsLevels(trapRefs, funcGetLevel));
        }

        public static string GetClanWarMyLastFightCellBridges()
        {
            return GetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES);
        }

        public static void SetClanWarMyLastFightCellBridges(int count)
        {
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, count.ToString());
        }

        public static string GetClanWarStartTime()
        {
            return GetStringPlayerRefValue(CLAN_WAR_START_TIME);
        }

        public static string GetClanWarEndTime()
        {
            return GetStringPlayerRefValue(CLAN_WAR_END_TIME);
        }

        public static string GetClanWarLeague()
        {
            return GetStringPlayerRefValue(CLAN_WAR_LEAGUE);
        }

        public static string GetMyPlayedTTLClanWars()
        {
            return GetPlayerRefValue(MY_PLAYED_TTL_CLAN_WARS_COUNT).ToString();
        }

        public static string GetMyPlayedConsClanWars()
        {
            return GetPlayerRefValue(MY_PLAYED_CONS_CLAN_WARS_COUNT).ToString();
        }

        /// <summary>
        /// Snapshots a war in progress. It returns early when the player is not in a clan, there is
        /// no clan-war season leaderboard, or the clan has no war or its war has ended. Otherwise
        /// it stores the clan ids, map, enemy level, XP and wars played. It then sets turns to 1,
        /// blanks last-fight data, stores start, end and league, and updates the played counters
        /// and bridge counts.
        /// </summary>
        public static void StartClanWar(string newWarId)
        {
            if (!Env.clan.rules.IsInClan())
            {
                return;
            }

            LeaderboardInfo info = Env.leaderboards.GetCurrentEventLeaderboardinfo(Zenmetor.ContractKiller3.Model.EventType.ClanWarsSeasonEvent);
            if (info == null)
            {
                return;
            }

            ClanState myClanState = Env.clan.rules.GetClanState();
            ClanWarState myClanWarState = myClanState.war;
            ClanWarEnemyStats enemyStats = myClanState.warStats;
            // True means there is nothing to record, because there is no war state or the war has
            // ended.
            bool warStarted = myClanWarState == null || myClanWarState.status == ClanWarStatus.Ended;

            if (warStarted)
            {
                return;
            }

            ClanLevelRef clanLevelRef = Env.clan.rules.FindClanLevelByXp(enemyStats.enemyClanXP, 1);

            SetStringPlayerRefValue(MY_CLAN_ID_ON_WAR, CreateClanId(myClanState));

            SetStringPlayerRefValue(CLAN_WAR_ID, newWarId);
            SetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_ID, CreateClanId(myClanWarState.enemyClanId, enemyStats.enemyClanCreationTime));
            SetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_NAME, myClanWarState.enemyClanId);
            SetStringPlayerRefValue(CLAN_WAR_OPP_MAP_ID, myClanWarState.clanWarFieldId);
            SetStringPlayerRefValue(CLAN_WAR_OPP_LVL, clanLevelRef.level.ToString());
            SetStringPlayerRefValue(CLAN_WAR_OPP_EXP, enemyStats.enemyClanXP.ToString());
            SetStringPlayerRefValue(CLAN_WAR_OPP_WWON, enemyStats.enemyClanPlayedCW.ToString());

            ResetPlayerRefValue(TURNS_IN_CURRENT_CLAN_WAR);
            IncreasePlayerRefValue(TURNS_IN_CURRENT_CLAN_WAR); // first turn by default
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_COORD, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, string.Empty);
            // Start time comes from the season slot whose finish time equals the war's end time.
            // When no slot matches, the current server time is used.
            ClanWarSeasonRef.TimeSlot slot = GetSlotByClanWarEndTime(myClanWarState.endTime); // best way to determine start time
            SetStringPlayerRefValue(CLAN_WAR_START_TIME, ((slot == null ? Env.serverTime.UtcNow : slot.GetStartTimeForDate(myClanWarState.endTime)).ToString()));
            SetStringPlayerRefValue(CLAN_WAR_END_TIME, myClanWarState.endTime.ToString());
            SetStringPlayerRefValue(CLAN_WAR_LEAGUE, Env.leaderboards.GetCurrentEventZenmetorOnName(Zenmetor.ContractKiller3.Model.EventType.ClanWarsSeasonEvent));

            // The order matters. The clan check may reset the counters first, then the total and
            // last-known counts rise, then the last-known count is compared with the clan's played
            // count before the consecutive count rises. With 5 stored and playedCW 6, the
            // increment gives 6, the counts match and the consecutive count grows. With playedCW 7
            // they differ, and the consecutive count restarts at 1.
            CheckClanWarCounters(myClanState);
            IncreasePlayerRefValue(MY_PLAYED_TTL_CLAN_WARS_COUNT);
            IncreasePlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
            UpdateClanWarsCounter(myClanState);
            IncreasePlayerRefValue(MY_PLAYED_CONS_CLAN_WARS_COUNT);
            SetStringPlayerRefValue(CLAN_WAR_OPP_TTL_BR, clanLevelRef.maxBridgesCount.ToString());
            SetStringPlayerRefValue(CLAN_WAR_OPP_PLC_BR, Env.clan.warRules.GetOpponentUsedBridgesCount().ToString());
        }

        public static void MakeTurnOnClanWar()
        {
            IncreasePlayerRefValue(TURNS_IN_CURRENT_CLAN_WAR);
        }

        public static string GetTurnsOnClanWar()
        {
            return GetPlayerRefValue(TURNS_IN_CURRENT_CLAN_WAR).ToString();
        }

        /// <summary>
        /// When the clan id differs from the last known one, all three counters are zeroed. The
        /// last-known count is then set to the clan's played wars (0 for a null clan) and the new
        /// id is remembered.
        /// </summary>
        public static void CheckClanWarCounters(ClanState clanState)
        {
            string clanId = CreateClanId(clanState);
            if (!clanId.Equals(GetStringPlayerRefValue(MY_LAST_KNOWN_CLAN_ID)))
            {
                ResetPlayerRefValue(MY_PLAYED_TTL_CLAN_WARS_COUNT);
                ResetPlayerRefValue(MY_PLAYED_CONS_CLAN_WARS_COUNT);
                ResetPlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
                IncreasePlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT, clanState == null ? 0 : (int) clanState.playedCW);
                SetStringPlayerRefValue(MY_LAST_KNOWN_CLAN_ID, clanId);
            }    
        }

        /// <summary>
        /// Restarts the consecutive count when the clan is null or the last-known count differs
        /// from the clan's played count. It then sets the last-known count to the clan's value.
        /// </summary>
        public static void UpdateClanWarsCounter(ClanState clanState)
        {
            if (clanState == null || GetPlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT) != clanState.playedCW)
            {
                ResetPlayerRefValue(MY_PLAYED_CONS_CLAN_WARS_COUNT);
                ResetPlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT);
                if (clanState != null)
                {
                    IncreasePlayerRefValue(LAST_KNOWN_PLAYED_CLAN_WARS_COUNT, (int)clanState.playedCW);
                }
            }
        }

        /// <summary>
        /// Blanks every war snapshot value and the turn count. The played counters and the last
        /// known clan id are kept for the next war.
        /// </summary>
        public static void FinishClanWar()
        {
            SetStringPlayerRefValue(MY_CLAN_ID_ON_WAR, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_ID, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_ID, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_CLAN_NAME, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_MAP_ID, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_LVL, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_EXP, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_TROPHIES, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_WWON, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_COORD, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_OPP_TRAPS, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_MY_LAST_FIGHT_CELL_BRIDGES, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_START_TIME, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_END_TIME, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_LEAGUE, string.Empty);

            ResetPlayerRefValue(TURNS_IN_CURRENT_CLAN_WAR);
            SetStringPlayerRefValue(CLAN_WAR_OPP_TTL_BR, string.Empty);
            SetStringPlayerRefValue(CLAN_WAR_OPP_PLC_BR, string.Empty);
        }

        /// <summary>
        /// Returns empty when there is no live war (null, ended, or ending at or before now) or no
        /// season slot matches its end time. Otherwise it builds the id from that slot's start.
        /// </summary>
        public static string GenerateClanWarId(ClanState state, DateTime now)
        {
            if (state == null || state.war == null || state.war.status == ClanWarStatus.Ended || state.war.endTime <= now)
            {
                return string.Empty;
            }

            ClanWarSeasonRef.TimeSlot slot = GetSlotByClanWarEndTime(state.war.endTime);
            if (slot == null)
            {
                return string.Empty;
            }
            return GenerateClanWarId(slot.startTime, state.war.endTime, state.name, state.creation_time);
        }

        /// <summary>
        /// Format "HHmm_ddMMyyyy_&lt;clan id&gt;": the start time, then the war's end date, then
        /// CreateClanId.
        /// </summary>
        public static string GenerateClanWarId(DateTime startTime, DateTime endTime, string clanName, long creationTime)
        {
            return startTime.ToString("HHmm") + "_" + endTime.ToString("ddMMyyyy") + "_" + CreateClanId(clanName, creationTime);
        }

        /// <summary>
        /// Finds the current season's slot whose finish time for that date equals endTime exactly.
        /// Returns null when there is no season or no match.
        /// </summary>
        private static ClanWarSeasonRef.TimeSlot GetSlotByClanWarEndTime(DateTime endTime)
        {
            ClanWarSeasonRef.TimeSlot slot = null;
            ClanWarSeasonRef season = Env.leaderboards.GetCurrentEventRef<ClanWarSeasonRef>(Zenmetor.ContractKiller3.Model.EventType.ClanWarsSeasonEvent);
            if (season != null)
            {
                slot = season.slots.Find(s => s.GetFinishTimeForDate(endTime) == endTime);
            }
            return slot;
        }

        /// <summary>
        /// A non-empty stored special type counts as special. OnGameplayStarted stores one for PvP,
        /// challenge and clan-war duel missions.
        /// </summary>
        private static bool IsSpecialMission()
        {
            return !string.IsNullOrEmpty(PlayerPrefs.GetString(LAST_PLAYED_SPECIAL_MISSION_TYPE, string.Empty));
        }

        /// <summary>
        /// Builds "[a,b,c,d]" from the levels of traps whose first effect is PermanentHealthChange,
        /// OneTimeHealthChange, TimeDecrease and DroneRestriction, in that order. Traps at level 0
        /// or below and other effect types are skipped, and empty slots stay blank. A later trap
        /// with the same effect overwrites an earlier one, so one OneTimeHealthChange trap at level
        /// 2 gives "[,2,,]".
        /// </summary>
        public static string GetStringTrapsLevels(List<TrapRef> traps, Func<TrapRef, int> funcGetLevel)
        {
            string slowLevel = string.Empty;
            string healthLevel = string.Empty;
            string stepLevel = string.Empty;
            string armorBreakingLevel = string.Empty;

            foreach (TrapRef trap in traps)
            {
                int level = funcGetLevel(trap); 
                if (level <= 0)
                {
                    continue;    
                }
                GameplayEffectType effectType = trap.effects[0].type;
                switch (effectType)
                {
                    case GameplayEffectType.TimeDecrease:
                    {
                        stepLevel = level.ToString();
                        break;
                    }
                    case GameplayEffectType.PermanentHealthChange:
                    {
                        slowLevel = level.ToString();
                        break;
                    }
                    case GameplayEffectType.OneTimeHealthChange:
                    {
                        healthLevel = level.ToString();
                        break;
                    }
                    case GameplayEffectType.DroneRestriction:
                    {
                        armorBreakingLevel = level.ToString();
                        break;
                    }
                }
            }

            return string.Format("[{0},{1},{2},{3}]", slowLevel, healthLevel, stepLevel, armorBreakingLevel);
        }

        private static void IncreasePlayerRefValue(string name)
        {
            IncreasePlayerRefValue(name, 1);
        }

        /// <summary>
        /// Reads the int, adds to it and writes it back; a missing key counts as 0.
        /// </summary>
        private static void IncreasePlayerRefValue(string name, int additionalValue)
        {
            int oldValue = PlayerPrefs.GetInt(name, 0);
            PlayerPrefs.SetInt(name, oldValue + additionalValue);
        }

        private static void IncreasePlayerRefValue(string name, float additionalValue)
        {
            float oldValue = PlayerPrefs.GetFloat(name, 0);
            PlayerPrefs.SetFloat(name, oldValue + additionalValue);
        }

        /// <summary>
        /// Zeroes an int key. String keys are cleared through SetStringPlayerRefValue instead.
        /// </summary>
        private static void ResetPlayerRefValue(string name)
        {
            PlayerPrefs.SetInt(name, 0);
        }

        private static int GetPlayerRefValue(string name)
        {
            return PlayerPrefs.GetInt(name, 0);
        }

        private static string GetStringPlayerRefValue(string name)
        {
            return PlayerPrefs.GetString(name, string.Empty);
        }

        private static void SetStringPlayerRefValue(string name, string value)
        {
            PlayerPrefs.SetString(name, value);
        }

        /// <summary>
        /// The GUID's default text with the hyphens removed, which leaves 32 hex characters.
        /// </summary>
        public static string GetRandomGUID()
        {
            return Guid.NewGuid().ToString().Replace("-", string.Empty);
        }

        /// <summary>
        /// Longs are stored as strings because PlayerPrefs only stores int, float and string
        /// values; a missing key reads as "0".
        /// </summary>
        public static long GetLongValue(string name)
        {
            return long.Parse(PlayerPrefs.GetString(name, "0"));
        }

        private static void SetLongValue(string name, long value)
        {
            PlayerPrefs.SetString(name, value.ToString());
        }
    }
}
