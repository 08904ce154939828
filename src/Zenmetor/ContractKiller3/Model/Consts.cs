/*
 * Collects shared string keys and limits: mail and push subjects, leaderboard names, reference
 * parameter keys and two fuse item caps. As const fields they are compiled into each caller.
 * Changing a value therefore means rebuilding every assembly that uses it, and updating any place
 * that stores or compares the same string.
 */
namespace Zenmetor.ContractKiller3.Model{
    public static class Consts{
        /// <summary>
        /// Mail subject values. Renaming a constant is harmless, but editing a value changes the
        /// text that is sent or matched.
        /// </summary>
        public const string CHALLENGE_ATTACKER_MAIL_SUBJECT = "Challenge_Attacker";
        public const string CHALLENGE_DEFENDER_MAIL_SUBJECT = "Challenge_Defender";
        public const string CHALLENGE_DEFENSE_BRAG_MAIL_SUBJECT = "ChallengeDefenseBrag";
        public const string ATTACK_MAIL_SUBJECT = "Attack";
        public const string DEFENSE_MAIL_SUBJECT = "Defense";
        public const string DEFENSE_BRAG_MAIL_SUBJECT = "DefenseBrag";
        public const string CURRENCY_MAIL_SUBJECT = "Currency";
        public const string CVAOFFER_MAIL_SUBJECT = "CVAOffer";
        public const string PVP_EVENT_FINISHED_MAIL_SUBJECT = "PVPEventFinished";
        public const string PVP_BRACKET_EVENT_FINISHED_MAIL_SUBJECT = "PVPBracketEventFinished";
        public const string PVP_EVENT_LOST_DUEL_MAIL_SUBJECT = "PVPEventLostDuelBody";
        public const string VIP_EVENT_REWARD_MAIL_SUBJECT = "VIPEventReward";
        public const string CLAN_WARS_SEASON_FINISHED_MAIL_SUBJECT = "ClanWarsSeasonFinished";
        /// <summary>
        /// LEADERBOARD_PREFIX is named as a prefix to be joined with more text, while
        /// LEADERBOARD_CLAN is named as a whole board name.
        /// </summary>
        public const string LEADERBOARD_PREFIX = "TopScoreVP";
        public const string LEADERBOARD_CLAN = "ClanScoreVP";

        /// <summary>
        /// The base counterpart of WeaponParameter.IdPrefix ("weapon_parameter_").
        /// </summary>
        public const string BASE_PARAMETER_ID_PREFIX = "base_parameter_";

        /// <summary>
        /// Keys of reference parameters; the values are the names to look up, not the settings
        /// themselves.
        /// </summary>
        public const string ENDLESS_MODE_EARLY_UNLOCK_SKIN_PARAM = "endless_mode_early_unlock_skin";
        public const string ENDLESS_MODE_EARLY_UNLOCK_ICON_PARAM = "endless_mode_early_unlock_icon";
        public const string ENDLESS_MODE_REF_PARAM = "endless_mode_ref_id";

        public const string INITIAL_DRONE_PARTS_PARAM = "initial_drone_parts";
        public const string TUTORIAL_DRONE_ID_PARAM = "tutorial_drone_id";

        public const string FACEBOOK_LOGIN_REWARD_ID_PARAM = "facebook_login_reward";
        public const string FACEBOOK_INVITE_REWARD_ID_PARAM = "facebook_invite_reward";

        /// <summary>
        /// Caps on fuse items: up to 8 for a weapon and 4 for a drone, so a weapon takes twice as
        /// many.
        /// </summary>
        public const int FUSE_ITEMS_FOR_WEAPON_COUNT_MAX = 8;
        public const int FUSE_ITEMS_FOR_DRONE_COUNT_MAX = 4;

        public const string CONVERSION_SUPPORT_DRONE_MISSION = "support_drone_mission";
        public const string CONVERSION_REWARDS_SUPPORT_DRONE_MISSION = "rewards_for_support_drone_mission";

        /// <summary>
        /// Suffix for an id's clan event variant; for example, "x" + CLAN_EVENT_POSTFIX gives
        /// "x_clan_event".
        /// </summary>
        public const string CLAN_EVENT_POSTFIX = "_clan_event";

        public const string TUTORIAL_FUSE_WEAPON_ID = "fuse_item_to_use_in_tutorial";

        public const string FREE_ITEMS_CVA_OFFER_ID = "free_items_cva_offer_id";

        public const string DEFAULT_PLAYER_BODY_SKIN = "default_player_body_skin_id";

        public const string CLAN_CONTRIBUTION_RESET_PRICES_PARAM = "contribution_daily_limit_reset_prices";
        public const string CLAN_WARS_TRAPS_DEACTIVATION_CONFIG_PARAM = "clan_wars_deactivation_config";

        /// <summary>
        /// Clan wars mail subjects, parallel to the challenge subjects above.
        /// </summary>
        public const string CLAN_WARS_ATTACKER_MAIL_SUBJECT = "ClanWars_Attacker";
        public const string CLAN_WARS_DEFENDER_MAIL_SUBJECT = "ClanWars_Defender";
        public const string CLAN_WARS_DEFENSE_BRAG_MAIL_SUBJECT = "ClanWarsDefenseBrag";

        /// <summary>
        /// Push notification subjects for challenges and clan events. Each value is a distinct
        /// literal, so a new subject needs its own unique string.
        /// </summary>
        public const string CHALLENGE_PUSH_SUBJECT = "Challenge_Push";
        public const string CLAN_WARS_START_FIGHT_PUSH_SUBJECT = "ClanWars_startFight_Push";
        public const string CLAN_WARS_FINISH_FIGHT_PUSH_SUBJECT = "ClanWars_finishFight_Push";
        public const string CLAN_BASE_PUSH_SUBJECT = "ClanBase_Push";
        public const string CLAN_BASE_SETUP_UPDATE_PUSH_SUBJECT = "ClanBaseSetup_Setup_Push";
        public const string CLAN_BASE_ASSIGN_NEW_DEFENDER_PUSH_SUBJECT = "ClanBase_AssignNewDefenderPush";
        public const string CLAN_ACTIVE_WAR_SLOTS_CHANGED_PUSH_SUBJECT = "ClanBase_activeSlotsChanged_Push";
        public const string CLAN_SCHEDULING_WAR_SLOTS_PUSH_SUBJECT = "ClanBase_schedulingSlots_Push";
        public const string CLAN_LEAVE_SUBJECT = "ClanLeave_Push";
        public const string CLAN_JOIN_SUBJECT = "ClanJoin_Push";
        public const string CLAN_MEMBER_CHANGED_SUBJECT = "ClanMemberChanged_Push";
        public const string CLAN_ATTRIBUTES_CHANGED_SUBJECT = "ClanAttributesChanged_Push";
        public const string CLAN_MEMBER_NICKNAME_CHANGED_SUBJECT = "ClanMemberNicknameChanged_Push";
        public const string CLAN_MEMEBER_TRAPS_CHANGED_PUSH_SUBJECT = "ClanMemberTrapsUpdate_Push";
        public const string CLAN_INVENTORY_CHANGED_SUBJECT = "ClanInventoryChanged_Push";
        public const string CLAN_INVENTORY_CRAFT_SUBJECT = "ClanInventoryCraft_Push";
        public const string CLAN_MAP_CHANGED_SUBJECT = "ClanMapChanged_Push";
        public const string CLAN_MEMBER_CONTRIBUTED_SUBJECT = "ClanMemberContributed_Push";
        /// <summary>
        /// Sits among the push subjects but is a parameter key, like the _PARAM keys above.
        /// </summary>
        public const string CLAN_WARS_DEFAULT_FIELD_PARAM = "clan_wars_default_field";
    }
}
