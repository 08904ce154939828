/*
 * Reference data types loaded from configuration. Most are plain fields, and several override
 * CacheReference to build derived data from raw string fields after the base call: boss levels,
 * comma lists, room sets, time slots and reward weight tables. A ClanWarFieldCellRef adds itself
 * to its field's cells list while being cached, and ClanWarFieldRef builds its walker from that
 * list once, on first request. CommonValue<T> reads a CommonRef by id on first use and passes the
 * result through the reference's overrides on every read.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model.ClanWars;

/*
   this file is generated, don't modify it.
*/

namespace Zenmetor.ContractKiller3.Model {

/// <summary>
/// Data only, with no logic; most values come in min/max pairs, and nothing here checks that a min
/// does not exceed its max.
/// </summary>
public class AIBehaviourRef : EntityRef {

    public AIBehaviourType behaviour_type;

    public float peace_min_pause_before_action;

    public float peace_max_pause_before_action;

    public float peace_min_time_on_node;

    public float peace_max_time_on_node;

    public float peace_default_random_animation_probability;

    public float peace_default_switch_pose_probability;

    public bool allow_shooting_when_alerted;

    public int alert_burst_size_min;

    public int alert_burst_size_max;

    public float low_alert_pause_min_duration;

    public float low_alert_pause_max_duration;

    public float low_alert_reaction_probabiility;

    public float low_alert_additional_action_probability;

    public float low_alert_long_range_threshold_meters;

    public float low_alert_long_range_min_seek_duration;

    public float low_alert_long_range_max_seek_duration;

    public float alert_one_step_closer_distance;

    public float covered_state_min_delay_before_action_attempts;

    public float covered_state_max_delay_before_action_attempts;

    public float repeat_rate_for_action_attempts;

    public float shooting_session_min_aiming_time;

    public float shooting_session_max_aiming_time;

    public float shooting_session_min_overall_time;

    public float shooting_session_max_overall_time;

    public float shooting_session_min_burst_time;

    public float shooting_session_max_burst_time;

    public float shooting_session_min_pause_time;

    public float shooting_session_max_pause_time;

    public float shooting_session_burst_hit_probability;

    public float sniper_min_flash_time;

    public float sniper_max_flash_time;

    public bool allow_relocation;

    public bool use_relocation_tickets;

    public float hp_portion_left_when_start_want_to_relocate_asap;

    public int min_shooting_sessions_before_relocation_desired;

    public int max_shooting_sessions_before_relocation_desired;

    public float min_time_on_node_before_relocation_allowed;

    public float jg_path_node_wait_min_time;

    public float jg_path_node_wait_max_time;

    public float jg_shooting_phase_min_time;

    public float jg_shooting_phase_max_time;

    public float jg_idle_phase_min_time;

    public float jg_idle_phase_max_time;

    public float model_scale_min;

    public float model_scale_max;

    public AIHumanoidWeaponGrip weapon_grip;

    public float reload_time;

    public bool knife_vulnerability;
}

public class AIBossPVPRef : EntityRef {

    public List<BossLevelSettings> boss_sets = new List<BossLevelSettings>();

    public float health_multiplier;

    public float damage_multiplier;

    /// <summary>
    /// Entries are separated by ';' and each holds comma-separated numbers for max power, aiming
    /// time and flash time, e.g. "1.5,2,0.3;2,1.5,0.2;" gives two settings.
    /// </summary>
    public string listOfBossLevels;

    public override void CacheReference( IReference reference ) {
        base.CacheReference(reference);

        // Empty segments are dropped, so a trailing or doubled ';' adds no entry.
        string[] levelStrings = listOfBossLevels.Split(';').Where(s => s.Length > 0).ToArray();

        // The list is replaced rather than appended to, so caching again does not duplicate
        // entries.
        boss_sets = new List<BossLevelSettings>();

        for (int i = 0; i < levelStrings.Length; ++i) {
            BossLevelSettings bls;
            // InvariantCulture makes '.' the decimal separator whatever the device locale; a value
            // float.Parse cannot read throws and ends the caching.
            var floatValues = levelStrings[i].Split(',').Select(s => float.Parse(s, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
            // Entries with fewer than three numbers are skipped, and any numbers after the third
            // are ignored.
            if(floatValues.Length >= 3)
            {
                bls = new BossLevelSettings(floatValues[0], floatValues[1], floatValues[2]);
                boss_sets.Add(bls);
            }
        }
    }

    public class BossLevelSettings {
        public float max_power;
        public float aiming_time;
        public float flash_time;

        public BossLevelSettings(float power, float aiming_t, float flash_t)
        {
            max_power = power;
            aiming_time = aiming_t;
            flash_time = flash_t;
        }
    }
}

/// <summary>
/// Maps CountableItemType values to and from string ids, using the enum member name as the id.
/// </summary>
public static class CountableItem
{
    public static string id(CountableItemType itemType)
    {
        return itemType.ToString();
    }
    public static CountableItemType fromString(string str)
    {
        // Enum.Parse here is case-sensitive and throws for a name that is not a member, so
        // IsCountable can be used to test a string first.
        return (CountableItemType) System.Enum.Parse(typeof(CountableItemType), str);
    }
    /// <summary>
    /// Linear scan over all enum values with exact string comparison; a null or differently cased
    /// id returns false.
    /// </summary>
    public static bool IsCountable(string itemId)
    {
        foreach (CountableItemType itemType in CountableItemType.GetValues(typeof(CountableItemType)))
        {
            if (id(itemType) == itemId)
            {
                return true;
            }
        }
        return false;
    }
}
public class RoomWaveSet {

    /// <summary>
    /// Leaves Room and NodeSet null and both consumables at the enum default.
    /// </summary>
    public RoomWaveSet() {
        Weapon1 = default(WeaponType);
        Weapon2 = default(WeaponType);
    }
    public string Room;

    public string NodeSet;

    public WeaponType Weapon1;
    public WeaponType Weapon2;
    public CountableItemType Consumable1;
    public CountableItemType Consumable2;
    public RoomWaveSet(string room, string nodeSet, WeaponType weapon1, WeaponType weapon2, CountableItemType consumable1, CountableItemType consumable2 ) : this()
    {
        this.Room = room;
        NodeSet = nodeSet;
        Weapon1 = weapon1;
        Weapon2 = weapon2;
        Consumable1 = consumable1;
        Consumable2 = consumable2;
    }
    /// <summary>
    /// Always two entries, even when both weapons are the same.
    /// </summary>
    public WeaponType[] GetAvailableWeapons()
    {
        return new WeaponType[] { Weapon1, Weapon2 };
    }

    public CountableItemType[] GetAvailableConsumables()
    {
        // Equal consumables are collapsed into a one-element array.
        if (Consumable1 == Consumable2) return new CountableItemType[] { Consumable1 };
        return new CountableItemType[] { Consumable1, Consumable2 };
    }

    public RoomSetType GetRoomSetType()
    {
        // Only Weapon1 decides: Assault gives ShortRange, and any other weapon gives LongRange,
        // even if Weapon2 is Assault.
        if (Weapon1 == WeaponType.Assault)
        {
            return RoomSetType.ShortRange;
        }
        return RoomSetType.LongRange;
    }

    public enum RoomSetType
    {
        ShortRange,
        LongRange
    }
}
public class AchievementRef : EntityRef , ILocRef {

    public string lid { get; set; }

    public AchievementType type;

    public string parameter;

    /// <summary>
    /// Types not listed fall through to None.
    /// </summary>
    public static AchievementProp GetAchievementPropByType(AchievementType type)
    {
        switch (type)
        {
            case AchievementType.CompleteTutorial:
            case AchievementType.KillWithHeadshot:
            case AchievementType.CompleteContract:
            case AchievementType.CompleteChallenge:
            case AchievementType.WinPVP:
                return AchievementProp.Countable;
            case AchievementType.GainLevel:
                return AchievementProp.Integer;
            case AchievementType.KillBoss:
                return AchievementProp.String;
            default:
                return AchievementProp.None;
        }
    }
}

public class BaseInfoRef : EntityRef , ITierRef {

    public float tier { get; set; }
    public string lid { get; set; }
    public string iconPath { get; set; }
    public string upgradeIconPath { get; set; }
    public float steal_from_supply { get; set; }
    public float steal_from_vault { get; set; }
}

public class BaseRequirementRef : EntityRef , ITierRef {

    public float tier { get; set; }
    public int requirementHP { get; set; }
}

public class BaseRoomSetGroupRef : EntityRef {

    public int level;

    /// <summary>
    /// Comma-separated BaseUpgradeRef ids, split as they are with no trimming, so "a, b" yields "a"
    /// and " b".
    /// </summary>
    public string upgrades_required;

    private string[] _upgradesRequired;

    /// <summary>
    /// The cache must be filled before CheckUpgrades, which iterates it.
    /// </summary>
    public override void CacheReference(IReference reference) {
        base.CacheReference(reference);
        CacheUpgrades();
        CheckUpgrades(reference);
    }

    public IEnumerable<string> GetRequiredUpgrades()
    {
        return _upgradesRequired;
    }

    private void CacheUpgrades()
    {
        // Null or empty input gives an empty array, so GetRequiredUpgrades yields no ids instead
        // of null.
        if (string.IsNullOrEmpty(upgrades_required))
        {
            _upgradesRequired = new string[0];
            return;
        }

        try
        {
            _upgradesRequired = upgrades_required.Split(',');      
        }
        catch (Exception)
        {            
        }
    }

    private void CheckUpgrades(IReference reference)
    {
        foreach (var upgrade in _upgradesRequired)
        {
            var upg = reference.Find<BaseUpgradeRef>(upgrade);
        }
    }
}

public class BaseRoomSetRef : EntityRef , IRoomSetRef {

    public List<RoomWaveSet> roomSets = new List<RoomWaveSet>(); 

    public RoomWaveSet.RoomSetType mission_room_set_type;

    public string convertedList;

    public string intro_cut_scene;

    public string group_id;

    public override void CacheReference( IReference reference ) {
        base.CacheReference(reference);

        // The first parsed room set later decides the mission type, so convertedList must yield at
        // least one entry.
        roomSets = RefUtils.ReadAll<RoomWaveSet>(convertedList);

        foreach (var roomSet in roomSets)
        {
            var room = reference.Get<RoomRef>(roomSet.Room);
        }

        // Takes the type from the first entry's Weapon1; see GetRoomSetType.
        mission_room_set_type = roomSets[0].GetRoomSetType();
    }

    public RoomWaveSet.RoomSetType GetMissionRoomSetType()
    {
        return mission_room_set_type;
    }
}

public class BaseUnitSetRef : EntityRef , ILocRef , IPowerRef , IUpgradableRef {

    public string lid_description;

    public string lid { get; set; }

    public long power { get; set; }
}

public class RoomRef : EntityRef {

    public string path;

    public string door_prefab_path;

    public string ambient_sound_id;

    /// <summary>
    /// Comma-separated nav mesh names, split in CacheNavMeshes.
    /// </summary>
    public string nav_mesh;

    public bool sniper;

    private string[] _navMeshes;

    public IEnumerable<string> GetNavMeshes()
    {
        return _navMeshes;
    }

    public override void CacheReference(IReference ireference) {
        base.CacheReference(ireference);
        CacheNavMeshes();
    }

    /// <summary>
    /// A null nav_mesh makes Split throw, and the exception is swallowed, so _navMeshes stays null
    /// and GetNavMeshes returns null, unlike the empty array BaseRoomSetGroupRef gives.
    /// </summary>
    private void CacheNavMeshes()
    {
        try
        {
            _navMeshes = nav_mesh.Split(',');
        }
        catch (Exception)
        {            
        }
    }
}

public class CVAEnergyRewardRef : CVAOfferRef {

    public CVAEnergyEventType energyEventType;
}

public class CVAFreeItemsRef : CVAOfferRef {

	//no params
}

public class CVAMissionDoubleRewardRef : CVAMissionRewardRef {

    public string missionTypes;
}

public class CVAMissionRewardRef : CVAOfferRef {

    public CVAMissionMapType mapType;

    public CVAMissionResultType missionResult;
}

public class CVAOfferRef : EntityRef {

    public float periodInHours;

    public string rewardItemId;

    public List<string> adColonyZoneIds;

    public string lid_titleOffer;
    public string lid_text1Offer;
    public string lid_text2Offer;
}

public class ClanContributionSettingsRef : EntityRef {

    public int roundedBaseTier;

    public long dailyCXPLimit;

    public double scRate;

    public double hcRate;

    public double tcRate;

    public double fcRate;

    public double droneWeaponXPRate;
}

/// <summary>
/// Adds the clan level requirement shared by subclasses such as ClanWarFieldRef.
/// </summary>
public abstract class ClanLevelLockableRef : EntityRef {
    public int required_clan_level { get; set; }
}

public class ClanLevelRef : EntityRef , ILevelRef {

    public int level { get; set; }

    public long xp_req;

    public int maxBridgesCount;
}

public class ClanWarFieldCellRef : EntityRef , ICell {

    public int row { get; set; }

    public int col { get; set; }

    public CellType type;

    public int minStepsToEntr { get; set; }
    public string fieldId;

    /// <summary>
    /// Each cached cell appends itself to the field named by fieldId, so caching the same cell
    /// twice lists it twice.
    /// </summary>
    public override void CacheReference( IReference iReference ) {
        base.CacheReference(iReference);
        var field = iReference.Get<ClanWarFieldRef>(fieldId);
        field.cells.Add(this);
    }
}

public class ClanWarFieldRef : ClanLevelLockableRef , IClanItem {

    public List<ClanWarFieldCellRef> cells = new List<ClanWarFieldCellRef>();

    public int width;

    public int height;

    public int assignableCellsCount;

    public string lid { get; set; }
    public HexFieldOrientation orientation;

    private HexagonalFieldWalker<ClanWarFieldCellRef> _walker;

    /// <summary>
    /// Builds a full height-by-width grid of Empty placeholder cells in row-major order, e.g. width
    /// 3 and height 2 gives rows 0 and 1 with cols 0 to 2. It wraps the grid in a MatrixModel and
    /// then places each configured cell at its coordinate.
    /// </summary>
    public HexagonalFieldWalker<ClanWarFieldCellRef> GetWalker()
    {
        // Built once; cells registered after the first call are not added to the cached walker.
        if (_walker == null)
        {
            var cells = new List<ClanWarFieldCellRef>(height*width);
            for (int row = 0; row < height; row ++)
            {
                for (int col = 0; col < width; col++)
                {
                    var cell = new ClanWarFieldCellRef();
                    cell.row = row;
                    cell.col = col;
                    cell.type = CellType.Empty;
                    cell.fieldId = id;
                    cells.Add(cell);
                }
            }

            var matrixModel = new MatrixModel<ClanWarFieldCellRef>(height, width, cells);
            _walker = new HexagonalFieldWalker<ClanWarFieldCellRef>(matrixModel, orientation);

            foreach (var clanWarFieldCellRef in this.cells)
            {
                // Moves the walker to the configured cell's coordinate and sets that cell as the
                // current one, so configured cells take the place of the placeholders there.
                _walker.SetCurrentCoord(clanWarFieldCellRef.ToCoord());
                _walker.currentCell = clanWarFieldCellRef;
            }
        }
        return _walker;
    }
}

public class ClanWarSeasonRef : EntityRef {

    public int seasonNumber { get; set; }

    public int countOfTurnsForPlayer { get; set; }

    public int countOfDailySlots;

    public List<string> reward_ids = new List<string>();

    public List<TimeSlot> slots = new List<TimeSlot>();

    public string convertedList;

    public List<ClanWarSeasonRewardRef> rewards = new List<ClanWarSeasonRewardRef>();

    public string rules_prefab;

    public float attackCooldown;

    [NonSerialized]
    public TimeSpan attackCooldownTimespan;

    public float distributionTrophiesPercentage;

    public float weightClanLeader5Cell;

    public float weightClanLeader4Cell;

    public float weightClanLeader3Cell;

    public float weightClanLeader2Cell;

    public float weightClanLeader1Cell;

    public float weightOfficer5Cell;

    public float weightOfficer4Cell;

    public float weightOfficer3Cell;

    public float weightOfficer2Cell;

    public float weightOfficer1Cell;

    public float weightMember5Cell;

    public float weightMember4Cell;

    public float weightMember3Cell;

    public float weightMember2Cell;

    public float weightMember1Cell;

    public float weightEmptyCell;

    public float initialTrophiesCoeffA;

    public float initialTrophiesCoeffB;

    public float initialTrophiesCoeffC;

    public float currencyRewardCoeffA;

    public float currencyRewardCoeffZforEmptyCell;

    public float currencyRewardCoeffZforClanLeader;

    public float currencyRewardCoeffZforOfficier;

    public float currencyRewardCoeffZforMember;

    /// <summary>
    /// Indexed by GetRankOrder for each rank, with the empty-cell slot at GetEmptyCellOrdinal; with
    /// four slots these indexes fit only if the rank enum has at most three values.
    /// </summary>
    public float[][] weightList = new float[4][];

    public float[] coeffZList = new float[4];

    public class TimeSlot
    {
        public System.DateTime startTime;

        public System.DateTime finishTime;

        /// <summary>
        /// Keeps only the time of day from startTime and puts it on the calendar day of now, e.g. a
        /// start of 18:30 gives 18:30 on now's day.
        /// </summary>
        public DateTime GetStartTimeForDate(DateTime now)
        {
            return new DateTime(now.Year, now.Month, now.Day, startTime.Hour, startTime.Minute, startTime.Second, startTime.Millisecond);
        }

        public DateTime GetFinishTimeForDate(DateTime now)
        {
            return new DateTime(now.Year, now.Month, now.Day, finishTime.Hour, finishTime.Minute, finishTime.Second, finishTime.Millisecond);
        }
    }

    public class Logger : LoggerSingleton<ClanWarSeasonRef.Logger>
    {
        public Logger()
        {
            SetLoggerName("ClanWarSeasonRef");
        }
    }

    private static Dictionary<ClanMemberState.Rank, int> _rankOrderCache;

    public override void CacheReference( IReference iReference ) {
        base.CacheReference(iReference);
        // attackCooldown is split as minutes with a fraction: for 75.5, b is floor(4530) % 60 =
        // 30, a is 75, s is 15 and m is 1, giving TimeSpan(1, 15, 30), i.e. 1 h 15 min 30 s.
        var b = (int)Math.Floor(attackCooldown*60) % 60;
        var a = (int)Math.Floor(attackCooldown) ;
        var s = a % 60;
        var m = (int)Math.Floor(a/(double)60);
        attackCooldownTimespan = new TimeSpan(m, s, b);
        slots = RefUtils.ReadAll<TimeSlot>(convertedList);
        if (reward_ids != null)
        {
            // Appends to rewards without clearing it first, so caching again adds the rewards a
            // second time.
            foreach ( var rew_id in reward_ids ) {
                var clanWarSeasonRewardRef = iReference.Find<ClanWarSeasonRewardRef>(rew_id);
                rewards.Add(clanWarSeasonRewardRef);
            }
        }
        // Orders rewards by ascending place_from; the comparer never returns 0, so entries with
        // equal place_from have no fixed order.
        rewards.Sort((x, y) => x.place_from <= y.place_from ? -1 : 1);

        CacheRewardsWeight();
        CacheCoefficientZ();
    }

    /// <summary>
    /// Uses the same slot layout as weightList: one slot per rank plus the empty-cell slot.
    /// </summary>
    private void CacheCoefficientZ() {
        var rankOrder = GetRankOrder();
        coeffZList[rankOrder[ClanMemberState.Rank.Member]] = currencyRewardCoeffZforMember;
        coeffZList[rankOrder[ClanMemberState.Rank.Officer]] = currencyRewardCoeffZforOfficier;
        coeffZList[rankOrder[ClanMemberState.Rank.ClanLeader]] = currencyRewardCoeffZforClanLeader;
        coeffZList[GetEmptyCellOrdinal()] = currencyRewardCoeffZforEmptyCell;
    }

    private float[] GetOfficerWeigths() {
        return new[] { weightOfficer1Cell, weightOfficer2Cell, weightOfficer3Cell, weightOfficer4Cell, weightOfficer5Cell };
    }

    private float[] GetMemberWeigths() {
        return new[] {weightMember1Cell, weightMember2Cell, weightMember3Cell, weightMember4Cell, weightMember5Cell};
    }

    private float[] GetLeaderWeigths() {
        return new[] { weightClanLeader1Cell, weightClanLeader2Cell, weightClanLeader3Cell, weightClanLeader4Cell, weightClanLeader5Cell };
    }

    /// <summary>
    /// Each rank slot holds five weights, where index 0 is for one cell and index 4 for five, e.g.
    /// weightList[rankOrder[Officer]][2] is weightOfficer3Cell; the empty-cell slot holds a single
    /// weight.
    /// </summary>
    private void CacheRewardsWeight() {
        var rankOrder = GetRankOrder();
        weightList[rankOrder[ClanMemberState.Rank.Member]] = GetMemberWeigths();
        weightList[rankOrder[ClanMemberState.Rank.Officer]] = GetOfficerWeigths();
        weightList[rankOrder[ClanMemberState.Rank.ClanLeader]] = GetLeaderWeigths();
        weightList[GetEmptyCellOrdinal()] = new[] { weightEmptyCell };
    }

    /// <summary>
    /// The empty-cell slot comes right after the rank slots, e.g. index 3 when there are three
    /// ranks.
    /// </summary>
    public static int GetEmptyCellOrdinal() {
        return GetRankOrder().Count;
    }

    public static int GetRankOrder(ClanMemberState.Rank rank) {
        return GetRankOrder()[rank];
    }

    /// <summary>
    /// Built once and shared by every instance: ranks are sorted by their underlying int value, and
    /// each rank's position becomes its index, so values 0, 5 and 10 map to 0, 1 and 2.
    /// </summary>
    public static Dictionary<ClanMemberState.Rank, int> GetRankOrder() {
        if (_rankOrderCache != null) return _rankOrderCache;

        _rankOrderCache = new Dictionary<ClanMemberState.Rank, int>();
        var ranks = Enum.GetValues(typeof(ClanMemberState.Rank));
        var ranksList = ranks.OfType<ClanMemberState.Rank>().ToList();
        ranksList.Sort((a, b) => ((int)a).CompareTo((int)b));
        for (var i = 0; i < ranksList.Count; i++) {
            var rank = ranksList[i];
            _rankOrderCache.Add(rank, i);
        }
        return _rankOrderCache;
    }
}

public class ClanWarSeasonRewardRef : PlacedRewardRef {
}

public class CommonRef : EntityRef {

    public string value;
}

/// <summary>
/// A typed setting read from the CommonRef with the given id, where the string value is converted
/// to T by AttributeValueReader; it also converts implicitly to T.
/// </summary>
public class CommonValue<T> : ICommonValue {

    private string _id;
    
    private IReference _reference;
    private T _value;
    private bool _gotValue;

    private T _defaultValue;

    public CommonValue(string commonRefId, IReference defaultReference, T defaultValue)
    {
        _id = commonRefId;
        _reference = defaultReference;
        _defaultValue = defaultValue;
    }
    public string id 
    {
        get {
            return _id;
        }
    }

    /// <summary>
    /// A null reference returns the default without caching anything. The first call with a
    /// reference looks up and parses the value once, falling back to the default when no CommonRef
    /// exists.
    /// </summary>
    private T Get(IReference reference)
    {
        if (reference == null)
        {
            return _defaultValue;
        }

        if (!_gotValue)
        {
            _gotValue = true;
            var commonRef = reference.Find<CommonRef>(_id);
            if (commonRef != null)
            {
                var obj = AttributeValueReader.Read(typeof(T), commonRef.value);
                _value = (T)obj;
            }
            else
            {
                _value = _defaultValue;
            }
        }
        // Runs on every read, so overrides for field "value" of this id apply without parsing
        // again.
        return reference.GetOverrideOrDefault(this._id, "value", this._value);
    }
    public T Get()
    {
        return this.Get(this._reference);
    }

    /// <summary>
    /// Converting a null CommonValue throws NullReferenceException, because Get is called on it.
    /// </summary>
    public static implicit operator T(CommonValue<T> cValue)
    {
        return cValue.Get();
    }

    /// <summary>
    /// With the reference cleared, later reads take the null branch and return the reset default: a
    /// CommonValue&lt;int&gt; built with default 5 returns 0 after this call.
    /// </summary>
    public void Invalidate()
    {
        this._reference = null;
        this._value = default(T);
        this._defaultValue = default(T);
        this._gotValue = false;
    }
}

}
