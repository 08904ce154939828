using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Mission: Each of these describes one mission from the missions file.
    /// </summary>
	public class MissionRef : TreeNodeRef, IOverridableRef, IPackRef, IRoomSetRef
    {
        /// <summary>
        /// Mission type reference.
        /// </summary>
        public MissionTypeRef mission_type_ref;
        /// <summary>
        /// Chapter reference.
        /// </summary>
        public ChapterRef chapter_ref;
        /// <summary>
        /// Location reference.
        /// </summary>
        public LocationRef location_ref;
        /// <summary>
        /// Mission set reference.  A collection of missions and drops.
        /// </summary>
        public MissionsSetRef missions_set_ref;
        /// <summary>
        /// The item we want to re-use for the offer we display on the mission screen.
        /// </summary>
        public StoreItemRef weapon_trial_item;
        /// <summary>
        /// A curve to adjust the range of the players received damage based on their power level.
        /// </summary>
        public CurveRef player_received_damage_curve_ref;
        /// <summary>
        /// min enemy level
        /// </summary>
        public int enemies_level_min;
        /// <summary>
        /// max enemy level
        /// </summary>
        public int enemies_level_max;
        /// <summary>
        /// Missions may be grouped, only one of the missions in a group is active every day, so it's not possible to repeat mission
        /// </summary>
        public string group_id;
        /// <summary>
        /// Id from locations file.
        /// </summary>
        public string location_id;
        /// <summary>
        /// Id from missions sets resource.
        /// </summary>
        public string missions_set_id;
        /// <summary>
        /// Room wave sets
        /// </summary>
        public List<RoomWaveSet> room_wave_sets = new List<RoomWaveSet>();
        /// <summary>
        /// All one time offer references.
        /// </summary>
        public List<OneTimeOfferRef> one_time_offer_refs = new List<OneTimeOfferRef>();
        /// <summary>
        /// temporary variable for storage of loaded data before it's converted to room_wave_sets
        /// </summary>
        public string convertedList;
        /// <summary>
        /// text - mission name
        /// </summary>
        public string lid_name;
        /// <summary>
        /// mission order - this is where you can chose the order over the /missionSets/missionSet
        /// </summary>
        public int order_number;
        /// <summary>
        /// how often is a mission reset, 24 hours * x
        /// </summary>
        public int reset_timer;
        /// <summary>
        /// AI level used during the spawned waves (affects enemies that are configured with ai aware)
        /// </summary>
        public int ai_level;
        /// <summary>
        /// Sentry gun level
        /// </summary>
        public int sentry_gun_level;
        /// <summary>
        /// Localization ID of longer text, used on mission briefing screen.
        /// </summary>
        public string lid_description_full;
        /// <summary>
        /// ID of the chapter to which this mission belongs.
        /// </summary>
        public string chapter_id;
        /// <summary>
        /// Difficulty parameter.
        /// </summary>
        public string difficulty;
        /// <summary>
        /// Mission objective.
        /// </summary>
        public ObjectiveType objective;
        /// <summary>
        /// Optional parameter for mission objective (usage depends on the objective).
        /// </summary>
        public string objective_parameter;
        public string objective_parameter2;
        /// <summary>
        /// Time available for primary mission objective.
        /// </summary>
        public int time;
        /// <summary>
        /// Time available for secondary mission objective (zero if there are no secondary objectives).
        /// </summary>
        public int secondary_time;
        /// <summary>
        /// Reward for winning this mission.
        /// </summary>
        public string reward_id_win;
        /// <summary>
        /// Reward for losing this mission, but performing all secondary objectives.
        /// </summary>
        public string reward_id_lose;
        /// <summary>
        /// Path to epic icon for briefing screen.
        /// </summary>
        public string icon_prefab_path_briefing;
        /// <summary>
        /// Path to epic icon for result screen.
        /// </summary>
        public string icon_prefab_path_result;
        /// <summary>
        /// If this missions contains boss_assault waves you can specify which boss minds should spawn instead of default one
        /// </summary>
        public string boss_mind_ids;
        /// <summary>
        /// Provide a new name for boss at this mission.
        /// </summary>
        public string lid_boss_name;
        /// <summary>
        /// This mission may have special parameters how player can recieve damage depending on his power level
        /// </summary>
        public string player_received_damage_curve_id;
        /// <summary>
        /// Prefab path to executable, non looping cut scene to play before missions begins, after player chooses it on the briefing screen.
        /// </summary>
        public string intro_cut_scene;
        /// <summary>
        /// used mainly for generating hint system, when you want to have a prediction of rooms you will pass - value as a % of map size that player will need to go through whenever he enters a mission
        /// </summary>
        public int unique_rooms_count;
        /// <summary>
        /// used mainly for generating hint system, when you want to have a prediction of rooms you will pass through - value as a % of map size
        /// </summary>
        public int count_rooms_in_storey;
        /// <summary>
        /// drop group id (from /drops/buildItems)
        /// </summary>
        public string dropGroup_id;
        /// <summary>
        /// a list of missions (additional column) that will set this mission as undone
        /// </summary>
        public string resets_missions;
        /// <summary>
        /// a list of missions (additional column) that can't be played if this mission is not complete
        /// </summary>
        public string obsolete_missions;
        /// <summary>
        /// List of obsolete missions.  Obsolete mission must have been completed to restart this mission.
        /// </summary>
        public HashSet<string> obsolete_missions_list = new HashSet<string>();
        /// <summary>
        /// a list of dlc ids from dlcTable
	    /// </summary>
        public string pack_id { get; set; }
        /// <summary>
        /// Mission type.
        /// </summary>
        public MissionType mission_type;
        /// <summary>
        /// Room Set Type of this mission.  
        /// </summary>
        public RoomWaveSet.RoomSetType mission_room_set_type;
        public bool hidden;
        /// <summary>
        /// Hidden from store / limited upgrades
        /// </summary>
        public bool tutorial;
        /// <summary>
        /// Trial mission
        /// </summary>
        public bool block_cva;
        /// <summary>
        /// this is part of dlc, but we want to show it to players as they may have the dlc downloaded, but were not able to play these missions then
        /// </summary>
        public bool extra_dlc;
        /// <summary>
        /// How much intel the player earns on the mission
        /// </summary>
        public int intel;
        /// <summary>
        /// Maximum intel required to play this mission
        /// </summary>
        public int intel_required;
        /// <summary>
        /// Weapon that player has to have in this mission
        /// </summary>
        public WeaponType weapon_required;
        /// <summary>
        /// Power that player needs in order to get into this mission
        /// </summary>
        public long weapon_power_required;
        /// <summary>
        /// Mission completion triggers rate me dialog.
        /// </summary>
        public bool rate_me_trigger;
        /// <summary>
        /// Number of this mission within its mission set.
        /// </summary>
        public int mission_number;
        /// <summary>
        /// Level of boss at this mission.
        /// </summary>
        public int mission_level;
        /// <summary>
        /// Progress of boss in percent
        /// </summary>
        public int mission_progress;
        /// <summary>
        /// Mesh id which should be switched when the mission is completed.
        /// </summary>
        public string boss_head;
        /// <summary>
        /// Mesh id which should be switched when the mission is completed.
        /// </summary>
        public string boss_body;
        /// <summary>
        /// Mesh id which should be switched when the mission is completed.
        /// </summary>
        public string boss_legs;

        private const string DEFAULT_BOSS_MIND = "boss_assault_lvl5";

        override public void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            // Wave sets are built from the raw text and the text is then dropped. Calling this
            // twice would read a null list.
            room_wave_sets = RefUtils.ReadAll<RoomWaveSet>(convertedList);
            convertedList = null;    // prevent this model from containing the convertedList
        }

        /// <summary>
        /// Cache of mission types, indexed by mission type value.
        /// </summary>
        private static List<MissionTypeRef> _missionTypesCache = new List<MissionTypeRef>();  
        public virtual void Refresh()
        {
            // The static cache is filled on the first Refresh of any mission. Its list index is
            // the enum's int value, so the enum values must run from 0 with no gaps.
            if( _missionTypesCache.Count == 0 )
            {
                var iVals = ((IEnumerable)Enum.GetValues(typeof(MissionType))).Cast<int>().ToArray();
                for (int i = 0; i < iVals.Length; i++)
                {
                    _missionTypesCache.Add(null);
                }
                for (int i = 0; i < iVals.Length; i++ )
                {
                    try
                    {
                        _missionTypesCache[iVals[i]] = reference.Get<MissionTypeRef>(((MissionType) iVals[i]).ToString());
                    }
                    catch (Exception)
                    {
                        // The catch only rethrows, so a missing mission type stops the whole cache
                        // fill.
                        throw;
                    }
                }
            }
            // Every mission must have at least one room wave set, or this throws.
            mission_room_set_type = room_wave_sets[0].GetRoomSetType();
            one_time_offer_refs.Clear();
            // Offers are found by scanning every offer for each mission. The list is cleared first
            // so repeated Refresh calls do not add duplicates.
            var offers = reference.GetAll<OneTimeOfferRef>();
            foreach (OneTimeOfferRef offerRef in offers)
            {
                if (offerRef.Get_mission_id() == id)
                {
                    one_time_offer_refs.Add(offerRef);
                }
            }
            mission_type_ref = _missionTypesCache[(int)mission_type];
            // This direct lookup overwrites the cached value, so the cache result above is never
            // used.
            mission_type_ref = reference.Get<MissionTypeRef>(((MissionType)this.mission_type).ToString());
            if (mission_type == MissionType.trial)
            {
                // Only the first offer's store item becomes the trial item. Later lookups still
                // run but their results are discarded.
                for (int j = 0; j < this.one_time_offer_refs.Count; j++)
                {
                    StoreItemRef storeItemRef = reference.Get<StoreItemRef>(this.one_time_offer_refs[j].Get_store_item_id());
                    if (j == 0)
                    {
                        weapon_trial_item = storeItemRef;
                    }
                }
            }
            location_ref = reference.Get<LocationRef>(location_id);
            chapter_ref = reference.Get<ChapterRef>(chapter_id);
            if (!string.IsNullOrEmpty(missions_set_id))
            {
                missions_set_ref = reference.Get<MissionsSetRef>(missions_set_id);
            }
            // The set is only replaced when the string is non-empty, so clearing the string leaves
            // the old set in place. Entries are not trimmed.
            if ((obsolete_missions != null) && (obsolete_missions.Length > 0))
            {
                obsolete_missions_list = new HashSet<string>(obsolete_missions.Split(new[] { ',' }));
            }
            if (!string.IsNullOrEmpty(player_received_damage_curve_id))
            {
                player_received_damage_curve_ref = reference.Get<CurveRef>(player_received_damage_curve_id);
            }
        }

        /// <summary>
        /// Gives the mission type code, with an _LR suffix for non-boss missions that require an assault weapon.
        /// </summary>
        /// <returns>The mission type code.</returns>
        public string GetMissionTypeCode()
        {
            string code;
                
            // For example, a trial mission that requires Assault gives "trial_LR", and a boss
            // mission gives "boss".
            if(mission_type != MissionType.boss && this.weapon_required == WeaponType.Assault) 
                code = mission_type + "_LR";
            else 
                code = mission_type.ToString();

            return code;
        }

        /// <summary>
        /// Compares mission refs, taking into account their mission set ids, if applicable.
        /// </summary>
        /// <remarks>Only called from sorted containers, which we do for mission refs.</remarks>
        /// <param name="another"></param>
        /// <returns></returns>
        public override int CompareTo(object another)
        {
            // Anything that is not a MissionRef compares as equal.
            var m = another as MissionRef;
            if( m == null )
                return 0;
            // Within a shared mission set the order follows mission_number. Otherwise it falls
            // back to the base ordering.
            if (!string.IsNullOrEmpty(missions_set_id) && missions_set_id == m.missions_set_id)
				return mission_number.CompareTo(m.mission_number);
            return base.CompareTo(another);
        }

        public RoomWaveSet.RoomSetType GetMissionRoomSetType()
        {
            return mission_room_set_type;
        }

        /// <summary>
        /// Gets the drop group id of this mission. Uses an override if available.
        /// </summary>
        /// <returns>The drop group id.</returns>
        public string Get_dropGroup_id()
        {
            return GetOverrideOrDefault<string>("dropGroup_id", dropGroup_id);
        }

        /// <summary>
        /// Gets the array of boss minds that should be used for this mission.
        /// </summary>
        /// <value>The boss minds.</value>
        public string[] boss_minds
        {
            get
            {
                // Null or an all-empty list falls back to the default boss mind. Whitespace-only
                // entries are trimmed to "" but kept.
                if(boss_mind_ids == null) return new string[] {DEFAULT_BOSS_MIND};

                var ret = boss_mind_ids.Split(',');
                var nonZeroStrings = ret.Where(s => s.Length > 0).ToArray();

                for(int i = 0; i < nonZeroStrings.Length; i++)
                {
                    nonZeroStrings[i] = nonZeroStrings[i].Trim();
                }

                if(nonZeroStrings.Length == 0)
                {
                    nonZeroStrings = new string[] {DEFAULT_BOSS_MIND};
                }

                return nonZeroStrings;
            }
        }
    }
}
