/*
 * Holds shared constants: relative asset paths without file extensions, a few numeric limits, two
 * text codes, a default locale and category ids. Nothing in the class loads or checks these paths;
 * callers pass them on. All members are static, so there is no instance state.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{    
    /// <summary>
    /// Members declared const are fixed at compile time and can't be assigned. The category ids at
    /// the end are plain static fields and can be changed at run time.
    /// </summary>
    public static class Config
    {
        // Important stuffs
        public const string SHADOW_BLOBS_PREFAB_PATH = "Effects/Prefabs/ShadowBlobs";
        public const string BUY_BUTTON_PREFAB_PATH = "GUI/Menu/Prefabs/StoreButtonBuy";
        public const string QUALITY_SETTINGS_PATH = "Utils/Prefabs/QualitySettings";
        public const string CATEGORY_PLATE_PATH = "GUI/Menu/Prefabs/CategoryPlate";
        public const string BANK_PLATE_PATH = "GUI/Common/Prefabs/BankPlate";
        public const string IAP_PURCHASE_REWARD_PLATE_PATH = "GUI/Common/Prefabs/IAPPurchaseRewardPlate";
        public const string WEAPON_PLATE_MATCHUP_SCREEN_PATH = "GUI/Menu/Prefabs/WeaponPlateMatchup";
        public const string MISSION_OBJECT_TAG_PREFAB_PATH = "GUI/HUD/Prefabs/MissionObjectTag";
        public const string ENEMIES_RAGDOLL_PATH = "Units/Prefabs/RagDoll";
        public const string ENEMIES_CORPSE_PREFAB_PATH = "Units/Prefabs/CommonCorpse";

        public const string WEAPON_TYPE_ICONS_PATH = "GUI/Menu/Prefabs/WeaponTypeIcons";
        public const string ALTERNATE_WEAPON_TYPE_ICONS_PATH = "GUI/Menu/Prefabs/AlternateWeaponTypeIcons";
        
        public const string CHALLENGE_ATTACK_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ChallengeAttackLogPlate";
        public const string CHALLENGE_DEFENSE_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ChallengeDefenseLogPlate";

        public const string ATTACK_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/AttackLogPlate";
        public const string DEFENSE_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/DefenseLogPlate";

        /// <summary>
        /// The social and clan leaderboard entries hold the same path, so both name one asset. The
        /// two landing entries further down likewise share a path.
        /// </summary>
        public const string LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlate";
        public const string CLAN_LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlate";
        public const string ENDLESS_MODE_LEADERBOARD_PLATE_SOCIAL_PATH = "GUI/Menu/Prefabs/Social/EndlessModeLeaderboardPlate";
        public const string CLAN_WAR_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Social/ClanWarLogPlate";
        public const string CLAN_WAR_OVERVIEW_LOG_PLATE_PATH = "GUI/Menu/Prefabs/Clan/ClanWarOverviewLogPlate";
        public const string PVP_EVENT_LEADERBOARD_PLATE_PATH = "GUI/Menu/Prefabs/PVPEventLeaderboardPlate";
        public const string CLANSEASON_EVENT_LEADERBOARD_PLATE_PATH = "GUI/Menu/Prefabs/ClanSeasonLeaderboardPlate";
        public const string MISSION_NODE_MARKER_PATH = "GUI/Menu/Prefabs/MissionNodeMarker";

        public const string LEADERBOARD_PLATE_PVP_LANDING_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";
        public const string CLAN_LEADERBOARD_PLATE_PVP_LANDING_PATH = "GUI/Menu/Prefabs/Social/LeaderboardPlatePVPLanding";

        /// <summary>
        /// A Vector2 can't be const, so static readonly fixes the field instead. Each read yields a
        /// copy of the struct, so a caller can't change the stored value.
        /// </summary>
        public static readonly Vector2 DragSensitivity = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Both codes are literal tokens. Code that looks for them in text should use these
        /// constants so the spelling lives in one place.
        /// </summary>
        public const string SC_ICON_CODE = "<sc>";
        public const string HC_ICON_CODE = "<hc>";

        public const float WEAPON_WHEEL_SLO_MO_TIMESCALE = 0.2f;
        public const float WEAPON_MAX_RANGE = 1000f;
        /// <summary>
        /// There are two separate limits, 14 and 16, so each caller must pick the one meant for its
        /// case.
        /// </summary>
        public const int MAX_NAME_LENGTH = 14;
        public const int UI_MAX_NAME_LENGTH = 16;
        public const string DEFAULT_LOCALE = "en";

        /// <summary>
        /// Unlike the members above, these are neither const nor readonly. Any code may reassign
        /// them, and every later reader sees the new value.
        /// </summary>
        public static string EQUIPMENT_CATEGORY_ID = "consumables";
        public static string KNIVES_CATEGORY_ID = "knives";
        public static string GRENADES_CATEGORY_ID = "grenades";
        public static string ROCKETS_CATEGORY_ID = "rockets";
        public static string MEDKITS_CATEGORY_ID = "medkits";
        public static string ARMOR_CATEGORY_ID = "armor";
    }
}
