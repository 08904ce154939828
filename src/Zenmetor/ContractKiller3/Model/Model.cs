/*
 * Holds configuration entries for support drones, drone weapons, upgrade trees, upgrade
 * requirements, timed events and weapons, and links them once loading is done. Each entry's
 * CacheReference gets the IReference store and resolves the string ids it holds into object
 * references. TreeNodeRef and WeaponUpgradeRef build two-way parent/child links between upgrade
 * nodes, and requirement lookups are cached per node after the first match. PlayerWeaponRef
 * gathers its upgrades, computes power per level and its maximum power, maps store items by order
 * and chains upgrades level to level. Its many template getters read the template found in
 * CacheReference, so they work only after that call has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Zenmetor.ContractKiller3.Model
{
	#region REFERENCES

	#region SUPPORT_DRONE

	/// <summary>
	/// One level of a support drone. supportDrone stays null until CacheReference has resolved
	/// item_id through the reference store.
	/// </summary>
	public class SupportDroneLevelRef : EntityRef, ILevelRef, IPowerRef, IUpgradableLevelRef
	{
		public string item_id { get; set; }
		public long power { get; set; }
		public int level { get; set; }
		public int weapon_slots;
		public long xp_req { get; set; }
		public float health;

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// item_id has to name a SupportDroneRef entry in the same store.
			supportDrone = iReference.Get<SupportDroneRef>(item_id);
		}

		public SupportDroneRef supportDrone { get; private set; }

		public float tier_for_formula { get; set; }

		public float tier_for_fuse_conversion_formula { get; set; }
	}
	#endregion
	#region SUPPORT_DRONE_WEAPON

	/// <summary>
	/// One level of a support drone weapon. CacheReference resolves item_id into droneWeapon, which
	/// is null before that call.
	/// </summary>
	public class SupportDroneWeaponLevelRef : EntityRef, IFusedItemRef, ILevelRef, IPowerRef, IUpgradableLevelRef
	{
		public string item_id { get; set; }
		public long power { get; set; }
		public long fusion_value_for_drone { get; set; }
		public long fusion_value_for_drone_weapon { get; set; }
		public int level { get; set; }
		public long xp_req { get; set; }
		public float damage;
		public float cooldown;
		public float initial_cooldown;
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			droneWeapon = iReference.Get<SupportDroneWeaponRef>(item_id);
		}

		public SupportDroneWeaponRef droneWeapon { get; private set; }
	}
	#endregion
	#region TREE_NODE
	/// <summary>
	/// Node in an upgrade tree. The parent field holds comma-separated parent ids, and
	/// CacheReference turns them into links kept on both the child and each parent.
	/// </summary>
	public abstract class TreeNodeRef : EntityRef
	{
		public string parent;

		protected List<TreeNodeRef> _children = new List<TreeNodeRef>();
		protected List<TreeNodeRef> _parents = new List<TreeNodeRef>();

		protected TreeNodeRef() { }

		public List<TreeNodeRef> Parents
		{
			get { return _parents; }
		}

		public List<TreeNodeRef> Children
		{
			get { return _children; }
		}

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			// A null or empty parent marks a root node, so no links are made.
			if (!string.IsNullOrEmpty(parent))
				MakeLinks(reference);
		}

		private void MakeLinks(IReference reference)
		{
			// Split(',') does not trim, so the ids must be written without spaces around the
			// commas to match stored ids.
			string [] parents = parent.Split(',');
			foreach (string parentId in parents)
			{
				var parentRef = reference.Get<TreeNodeRef>(parentId);
				// Each child adds itself to its parents' Children, so a parent's Children list is
				// complete only after every child has run CacheReference. A second call on the
				// same node adds the same links again.
				parentRef._children.Add(this);
				_parents.Add(parentRef);
			}
		}
	}
	#endregion

	#region UPGRADE
	/// <summary>
	/// Upgrade node for one item (upgradable_item_id) that changes parameter_id by parameter_value.
	/// Extra parameter/value pairs come from convertedList and are also checked by Add.
	/// </summary>
	public abstract class UpgradeRef : TreeNodeRef, ILevelRef, IPowerRef
	{
		public long power { get; set; }
		public int level { get; set; }
		public string upgradable_item_id;
		public UpgradeType parameter_id;
		public double parameter_value;
		public int tier;
		public int parent_levels_count;
		public int order;
		public string convertedList;

		protected UpgradeRequirementsRef _requirements;

		public List<AdditionalUpgradeParameter> upgradeParameters = new List<AdditionalUpgradeParameter>();
		protected UpgradeRef() : base() { }

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);
			// Replaces the empty list set at construction with the pairs read from convertedList.
			upgradeParameters = RefUtils.ReadAll<AdditionalUpgradeParameter>(convertedList);
		}

		/// <summary>
		/// Folds another upgrade into this one, used as a running total. The other value is taken
		/// only when its parent_levels_count is strictly greater than the one stored here. A
		/// primary match is read first, and any additional parameter with the same id overrides it,
		/// the last match winning. Example: this is Damage with value 0 and count 0; an upgrade
		/// with count 2 and Damage 15 sets value 15 and count 2; a later upgrade with count 1 is
		/// ignored.
		/// </summary>
		public void Add(UpgradeRef upgradeRef)
		{
			double upgradeValue = parameter_value;
			if (upgradeRef.parent_levels_count > parent_levels_count)
			{
				if (upgradeRef.parameter_id == parameter_id)
					upgradeValue = upgradeRef.parameter_value;

				foreach (var uP in upgradeRef.upgradeParameters)
				{
					if (uP.a_parameter_id == parameter_id) {
						upgradeValue = uP.a_parameter_value;				
					}
				}
				
			}

			// The count moves only when the value changes. Example: stored 15 with count 2; an
			// upgrade with count 3 and value 15 leaves the count at 2.
			if (upgradeValue != parameter_value)
			{
				parameter_value = upgradeValue;
				parent_levels_count = upgradeRef.parent_levels_count;
			}
		}

		/// <summary>
		/// Returns the first requirements entry with the same item id and tier, and caches it in
		/// _requirements. A miss returns null and is not cached, so the search runs again on the
		/// next call.
		/// </summary>
		public virtual UpgradeRequirementsRef GetUpgradeRequirements()
		{
			if (_requirements == null)
				_requirements = reference.GetAll<UpgradeRequirementsRef>().Find(r =>
					r.upgradable_item_id == upgradable_item_id && r.upgrade_tier == tier);
			return _requirements;
		}

		/// <summary>
		/// Every upgrade in the store needs a non-null upgradable_item_id, because Equals is called
		/// on it and a null would throw.
		/// </summary>
		public static List<UpgradeRef> GetAll(IReference reference, string itemId)
		{
			return reference.GetAll<UpgradeRef>().FindAll(r => r.upgradable_item_id.Equals(itemId));
		}
		
		/// <summary>
		/// One extra parameter/value pair of an upgrade, compared against parameter_id in Add.
		/// </summary>
		public class AdditionalUpgradeParameter
		{
			public UpgradeType a_parameter_id;
			public double a_parameter_value;
		}
	}
	#endregion

	#region UPGRADE_REQUIREMENTS
	/// <summary>
	/// Requirements for one tier of an item's upgrades. upgrade_counts holds comma-separated
	/// integers that CacheReference parses into UpgradeCounts.
	/// </summary>
	public abstract class UpgradeRequirementsRef : EntityRef
	{
		public string upgradable_item_id;
		public string upgrade_counts;
		public int upgrade_tier;

		private List<int> _upgradeCounts = new List<int>();

		protected UpgradeRequirementsRef() { }

		public List<int> UpgradeCounts { get { return _upgradeCounts; } }

		public override void CacheReference(IReference reference)
		{
			base.CacheReference(reference);

			if (!string.IsNullOrEmpty(upgrade_counts))
				SplitCounts(reference);
		}

		protected void SplitCounts(IReference reference)
		{
			// Example: "3,5,8" gives [3, 5, 8]. An empty piece, for instance from a trailing
			// comma, makes int.Parse throw. The counts are appended to the list, so parsing twice
			// doubles them.
			string[] counts = upgrade_counts.Split(',');
			foreach (string count in counts)
				_upgradeCounts.Add(int.Parse(count));
		}
	}
	#endregion

	#region WEAPON_UPGRADE
	public class WeaponUpgradeRef : UpgradeRef
	{

		public WeaponUpgradeRef() { }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}

		/// <summary>
		/// Searches only WeaponUpgradeRequirementsRef entries. It takes an exact item and tier
		/// match first, and otherwise falls back to an entry with an empty item id and the same
		/// tier. Example: item "rifle" at tier 2 with no rifle entry uses the generic tier-2 entry.
		/// A miss on both is not cached.
		/// </summary>
		public override UpgradeRequirementsRef GetUpgradeRequirements()
		{
			if (_requirements == null)
			{
				var preques = reference.GetAll<WeaponUpgradeRequirementsRef>();
				_requirements = preques.Find(r => r.upgradable_item_id == upgradable_item_id && r.upgrade_tier == tier);
				if (_requirements == null)
					_requirements = preques.Find(r => (string.IsNullOrEmpty(r.upgradable_item_id) && r.upgrade_tier == tier));
			}
			return _requirements;
		}

		/// <summary>
		/// Links a level n upgrade to the level n-1 upgrade with the same parameter and item in the
		/// given list. Level 0 is a root and is skipped. Nodes that already have parents, from the
		/// parent field or an earlier call, are also left alone, so repeated calls add no
		/// duplicates.
		/// </summary>
		public void UpdateLevelLinks(List<WeaponUpgradeRef> upgrades)
		{
			if (level == 0)
				return;

			if (_parents.Count != 0)
				return;

			var parentUpgrade = GetParentWeaponUpgrade(upgrades);
			if (parentUpgrade != null)
			{
				parentUpgrade._children.Add(this);
				_parents.Add(parentUpgrade);
			}
		}

		private WeaponUpgradeRef GetParentWeaponUpgrade(List<WeaponUpgradeRef> upgrades)
		{
			// Takes the first match in list order. PlayerWeaponRef sorts by order before calling,
			// so order decides between equal candidates.
			return upgrades.Find(r => r.level == level - 1 && r.parameter_id == parameter_id && r.upgradable_item_id.Equals(upgradable_item_id));
		}
	}
	#endregion

	#region WEAPON_UPGRADE_REQUIREMENTS
	/// <summary>
	/// Its CacheReference does not call the base method. It sets reference itself, which
	/// GetUpgradeRequirements-style lookups read, and then parses the counts.
	/// </summary>
	public class WeaponUpgradeRequirementsRef : UpgradeRequirementsRef
	{

		public WeaponUpgradeRequirementsRef() { }

		public override void CacheReference(IReference iReference)
		{
			reference = iReference;

			if (!string.IsNullOrEmpty(upgrade_counts))
				SplitCounts(reference);
		}
	}
	#endregion
	#region FREE_ADVERTISE

	/// <summary>
	/// Plain data with no resolution step; the fields are used as loaded.
	/// </summary>
	public class FreeAdvertiseRef : EntityRef {
		public DateTime begin_date_utc;
		public DateTime end_date_utc;
		public string source;
		public string parameter;
	}
	#endregion
	
	#region MESSAGING ALERT

	/// <summary>
	/// Plain data. shown_time_points stays a raw string here, and nothing in this class parses it.
	/// </summary>
	public class MessagingAlertRef : EntityRef
	{
		public DateTime begin_date_utc;
		public DateTime end_date_utc;
		public string message;
		public string icon_url;
		public string shown_time_points;
		public bool show_timer;
	}
	#endregion

	#region VIP_EVENT

	/// <summary>
	/// Timed event. Each Get_ accessor passes the field's own name and loaded value to
	/// GetOverrideOrDefault, so override keys must match those names.
	/// </summary>
	public class VIPEventRef : EntityRef, ILocRef, IOverridableRef
	{
		public DateTime begin_date_utc;
		public int duration_hours;
		public string available_after_mission;
		public bool autorun;
		public int priority;

		public List<string> reward_ids;
		public List<VIPEventRewardRef> rewards = new List<VIPEventRewardRef>();
		
		public string lid { get; set; }

		public string Get_lid()
		{
			return GetOverrideOrDefault("lid", lid);
		}

		public DateTime Get_begin_date_utc()
		{
			return GetOverrideOrDefault("begin_date_utc", begin_date_utc);
		}

		public int Get_duration_hours()
		{
			return GetOverrideOrDefault("duration_hours", duration_hours);
		}
		
		public string Get_available_after_mission()
		{
			return GetOverrideOrDefault("available_after_mission", available_after_mission);
		}
		
		public bool Get_autorun()
		{
			return GetOverrideOrDefault("autorun", autorun);
		}
		
		public int Get_priority()
		{
			return GetOverrideOrDefault("priority", priority);
		}

		#region IOverridableRef
		public void Refresh()
		{
		
		}
		#endregion
		
		#region IEntityRef
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// Resolves reward_ids in their listed order, then sorts by each reward's hc in
			// ascending order. OrderBy is stable, so rewards with equal hc keep their listed
			// order. reward_ids must be set, because Select on a null list throws.
			rewards = reward_ids.Select(id => iReference.Get<VIPEventRewardRef>(id)).OrderBy(v => v.hc).ToList();
		}
		#endregion
	}

	/// <summary>
	/// Reward tier of a VIP event. The containing event orders these by hc.
	/// </summary>
	public class VIPEventRewardRef : RewardRef {
		public long hc_goal;
		public int level;
		public float progress;
		public bool exclusive;
		
		public string lid_badge;
		public string lid_level;
		

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}
	}
	#endregion

	#endregion
	
	#region WEAPONS

	#region GRENADE_WEAPON

	/// <summary>
	/// Throwable grenade, with a type and a blast radius added to the throwable data.
	/// </summary>
	public class GrenadeWeaponRef : ThrowableWeaponRef, ICountableRef, ITypeRef, IAlwaysAddableRef
	{
		public string type { get; set; }

		public float affected_radius;
	}
	#endregion
	#region KNIFE_WEAPON

	public class KnifeWeaponRef : ThrowableWeaponRef, ICountableRef, IAlwaysAddableRef
	{

	}
	#endregion

	#region LAW_ROCKET_WEAPON

	public class LawRocketWeaponRef : ThrowableWeaponRef, ICountableRef, IAlwaysAddableRef
	{
		public float affected_radius;
	}
	#endregion

	#region MEDKIT_WEAPON

	/// <summary>
	/// Consumable healing item, separate from the weapon hierarchy.
	/// </summary>
	public class MedkitRef : EntityRef, ICountableRef, IAlwaysAddableRef
	{
		public float health;
		public float cooldown;
	}
	#endregion
	
	#region BASE_WEAPON

	/// <summary>
	/// Base weapon data. The damage modifiers are virtual so PlayerWeaponRef can serve them from
	/// its template instead of its own fields.
	/// </summary>
	public class WeaponRef : EntityRef, IDamageRef, IBaseDamageRef, IPowerRef
	{
		public bool silenced;

		#region IDamageRef
		public virtual bool is_stun { get; set; }
		public virtual float human_multiplier { get; set; }
		public virtual float turrets_multiplier { get; set; }
		public virtual float explosives_multiplier { get; set; }
		#endregion

		#region IBaseDamageRef
		public float damage_value { get; set; }
		#endregion

		#region Implementation of IPowerRef

		public long power { get; set; }

		#endregion
		
		public string shot_effect_prefab { get; set; }
	}
	#endregion

	#region STICKY_GRENADE_WEAPON

	public class StickyGrenadeWeaponRef : GrenadeWeaponRef
	{
		public string sticky_sound_id;
	}
	#endregion

	/// <summary>
	/// Shared data for thrown weapons: prefab, sounds, description id and range.
	/// </summary>
	public class ThrowableWeaponRef : WeaponRef
	{
		public string prefab_path ;
		public string sound_id ;
		public string throw_sound_id ;
		public string fetch_sound_id ;
		public string lid_description ;
		public float range ;
	}

	#region PLAYER_WEAPON

	/// <summary>
	/// Player weapon whose firing stats come from a WeaponTemplateRef, with upgrades gathered from
	/// its own id and an optional upgrade template. templateRef is null until CacheReference runs,
	/// so the overridden multipliers and every Get_ accessor below fail before then.
	/// </summary>
	public class PlayerWeaponRef : WeaponRef, IStarsRef, ILocRef, IPackRef, IUpgradableRef, IPowerRef
	{
		public string prefab_charge_effect;	
		public string prefab_third_view;	
		public string prefab_store;	
		public string icon_hud;	
		public string icon_upgrades;	
		public string hud_scope;
		
		public string effect_id;
		public string effect_color;

		#region IDamageRef
		/// <summary>
		/// The setter discards any loaded value, so these four modifiers always come from the
		/// template.
		/// </summary>
		public override bool is_stun
		{
			get { return templateRef.is_stun; }
			set { }
		}

		public override float human_multiplier
		{
			get { return templateRef.human_multiplier; }
			set { }
		}

		public override float turrets_multiplier
		{
			get { return templateRef.turrets_multiplier; }
			set { }
		}

		public override float explosives_multiplier
		{
			get { return templateRef.explosives_multiplier; }
			set { }
		}
		#endregion
		
		#region WeaponTemplateData
		/// <summary>
		/// Id of the template entry. The Get_ methods below forward one field each from
		/// templateRef.
		/// </summary>
		public string template_id { get; set; }

		public float Get_fire_rate()
		{
			return templateRef.fire_rate;
		}

		public int Get_clip_size()
		{
			return templateRef.clip_size;
		}

		public float Get_reload_time()
		{
			return templateRef.reload_time;
		}

		public float Get_crit_chance()
		{
			return templateRef.crit_chance;
		}

		public float Get_crit_damage_multiplier()
		{
			return templateRef.crit_damage_multiplier;
		}

		public float Get_crit_cooldown()
		{
			return templateRef.crit_cooldown;
		}

		public float Get_headshot_damage_multiplier()
		{
			return templateRef.headshot_damage_multiplier;
		}

		public float Get_dispersion()
		{
			return templateRef.dispersion;
		}

		public float Get_maxDispersion()
		{
			return templateRef.maxDispersion;
		}

		public float Get_dispersion_inc_by_shot()
		{
			return templateRef.dispersion_inc_by_shot;
		}

		public float Get_dispersion_inc_by_moving()
		{
			return templateRef.dispersion_inc_by_moving;
		}

		public float Get_dispersion_dec_per_sec()
		{
			return templateRef.dispersion_dec_per_sec;
		}

		public float Get_zoom_dispersion()
		{
			return templateRef.zoom_dispersion;
		}

		public float Get_zoom_maxDispersion()
		{
			return templateRef.zoom_maxDispersion;
		}

		public float Get_zoom_dispersion_inc_by_shot()
		{
			return templateRef.zoom_dispersion_inc_by_shot;
		}

		public float Get_zoom_dispersion_inc_by_moving()
		{
			return templateRef.zoom_dispersion_inc_by_moving;
		}

		public float Get_zoom_dispersion_dec_per_sec()
		{
			return templateRef.zoom_dispersion_dec_per_sec;
		}

		public float Get_crosshair_wander()
		{
			return templateRef.crosshair_wander;
		}

		public float Get_recoil_vertical()
		{
			return templateRef.recoil_vertical;
		}

		public float Get_recoil_vertical_max()
		{
			return templateRef.recoil_vertical_max;
		}

		public float Get_recoil_horizontal()
		{
			return templateRef.recoil_horizontal;
		}

		public float Get_recoil_horizontal_max()
		{
			return templateRef.recoil_horizontal_max;
		}

		public float Get_recoil_dec_per_sec()
		{
			return templateRef.recoil_dec_per_sec;
		}

		public float Get_zoom_recoil_vertical()
		{
			return templateRef.zoom_recoil_vertical;
		}

		public float Get_zoom_recoil_vertical_max()
		{
			return templateRef.zoom_recoil_vertical_max;
		}

		public float Get_zoom_recoil_horizontal()
		{
			return templateRef.zoom_recoil_horizontal;
		}

		public float Get_zoom_recoil_horizontal_max()
		{
			return templateRef.zoom_recoil_horizontal_max;
		}

		public float Get_zoom_recoil_dec_per_sec()
		{
			return templateRef.zoom_recoil_dec_per_sec;
		}

		public int Get_bullets_per_shot()
		{
			return templateRef.bullets_per_shot;
		}

		public int Get_bullets_in_burst()
		{
			return templateRef.bullets_in_burst;
		}

		public float Get_damage_delta()
		{
			return templateRef.damage_delta;
		}

		public float Get_zooming_fov()
		{
			return templateRef.zooming_fov;
		}

		public float Get_zooming_fov_max()
		{
			return templateRef.zooming_fov_max;
		}

		public float Get_fake_zooming_fov_min_multiplier()
		{
			return templateRef.fake_zooming_fov_min_multiplier;
		}

		public float Get_fake_zooming_fov_max_multiplier()
		{
			return templateRef.fake_zooming_fov_max_multiplier;
		}

		public float Get_bullet_speed()
		{
			return templateRef.bullet_speed;
		}

		public float Get_timeBeforeReloadOnScope()
		{
			return templateRef.timeBeforeReloadOnScope;
		}

		public float Get_overheat_time()
		{
			return templateRef.overheat_time;
		}

		public float Get_cooling_time()
		{
			return templateRef.cooling_time;
		}

		public float Get_rotate_speed_in_shooting()
		{
			return templateRef.rotate_speed_in_shooting;
		}

		public float Get_delay_before_start_shooting()
		{
			return templateRef.delay_before_start_shooting;
		}

		public float Get_delay_after_stop_shooting()
		{
			return templateRef.delay_after_stop_shooting;
		}

		public string Get_explosion_sound_id()
		{
			return templateRef.explosion_sound_id;
		}

		public float Get_explosion_radius()
		{
			return templateRef.explosion_radius;
		}

		public string Get_throwing_object_path()
		{
			return templateRef.throwing_object_path;
		}

		public float Get_throwing_object_lifetime()
		{
			return templateRef.throwing_object_lifetime;
		}

		public float Get_throw_strength()
		{
			return templateRef.throw_strength;
		}

		public bool Get_have_scope()
		{
			return templateRef.have_scope;
		}

		public CountableItemType Get_consumableType()
		{
			return templateRef.consumableType;
		}

		public string Get_prefab_slider()
		{
			return templateRef.prefab_slider;
		}

		public string Get_prefab_silencer()
		{
			return templateRef.prefab_silencer;
		}
		
		public string Get_shoot_sound_id()
		{
			return templateRef.shoot_sound_id;
		}

		public string Get_silenced_shoot_sound_id()
		{
			return templateRef.silenced_shoot_sound_id;
		}

		public string Get_reload_sound_id()
		{
			return templateRef.reload_sound_id;
		}

		public string Get_shell_case_sound_id()
		{
			return templateRef.shell_case_sound_id;
		}
		
		public string Get_icon_special()
		{
			return templateRef.icon_special;
		}

		public string Get_lid_special()
		{
			return templateRef.lid_special;
		}

		public string Get_special_back_color()
		{
			return templateRef.special_back_color;
		}

		public string Get_special_text_color()
		{
			return templateRef.special_text_color;
		}
		
		public FireType Get_fire_type()
		{
			return templateRef.fire_type;
		}
		
		public WeaponType Get_type()
		{
			return templateRef.type;
		}

		public float Get_charges_per_second()
		{
			return templateRef.charges_per_second;
		}

		public float Get_damage_multiplier_per_charge()
		{
			return templateRef.damage_multiplier_per_charge;
		}

		public float Get_damage_multiplier_uncharged()
		{
			return templateRef.damage_multiplier_uncharged;
		}

		public int Get_max_charges()
		{
			return templateRef.max_charges;
		}
		
		public float Get_chargingRadius()
		{
			return templateRef.chargingRadius;
		}
		#endregion

		public string upgrade_template_id { get; set; }
		public string upgrade_store_id { get; set; }
		public string lid { get; set; }
		public float stars { get; set; }
		public string pack_id { get; set; }
		public float damage_per_charge { get; set; }

		#region Implementation of IUpgradableRef
		public List<WeaponUpgradeRef> upgrades { get; private set; }
		public Dictionary<int, long> upgradePowerByLevel { get; private set; }
		public Dictionary<int, StoreItemRef> upgradeStoreItemsByLevel { get; private set; }
		public long maxPower { get; private set; }
		public WeaponTemplateRef templateRef { get; private set; }
		
		public PlayerWeaponEffectRef effectRef { get; private set; }
		public override void CacheReference(IReference iReference)
		{
			if (!string.IsNullOrEmpty(effect_id))
			{
				effectRef = iReference.Get<PlayerWeaponEffectRef>(effect_id);
			}

			upgrades = new List<WeaponUpgradeRef>();

			var allUpgrades = iReference.GetAll<WeaponUpgradeRef>();
			// Upgrades written for this weapon's own id, used either alone or merged with the
			// template's upgrades.
			var customUpgradesForWeapon = allUpgrades.FindAll(u => u.upgradable_item_id == id);
			// With an upgrade template, the template's upgrades form the base list. A custom
			// upgrade is added only when no template upgrade has the same parameter and level, so
			// the template wins a collision. Example: template Damage level 2 and custom Damage
			// level 2 keeps the template one, while custom Damage level 6 is appended.
			if (!string.IsNullOrEmpty(upgrade_template_id))
			{
				upgrades = allUpgrades.FindAll(u => u.upgradable_item_id == upgrade_template_id);
				for (int i = 0; i < customUpgradesForWeapon.Count; i++)
				{
					var customUpgrade = customUpgradesForWeapon[i];
					var originalUpgrade = upgrades.Find(u => u.parameter_id == customUpgrade.parameter_id && u.level == customUpgrade.level);
					if (originalUpgrade == null)
						upgrades.Add(customUpgrade);
				}
			}
			else
				upgrades = customUpgradesForWeapon;

			// Sorting by level makes FindLast below return each parameter's highest level.
			upgrades.Sort((u1, u2) => u1.level.CompareTo(u2.level));

			var parameters = new List<UpgradeType>();
			upgradePowerByLevel = new Dictionary<int, long>();
			// Keeps the highest power seen for each level across all parameters. Example: level 3
			// with Damage power 40 and Clip power 25 stores 40.
			foreach (WeaponUpgradeRef upgrade in upgrades)
			{
				long powerOnLevel;
				if (!upgradePowerByLevel.TryGetValue(upgrade.level, out powerOnLevel))
					upgradePowerByLevel.Add(upgrade.level, upgrade.power);
				else if (upgrade.power > powerOnLevel)
					upgradePowerByLevel[upgrade.level] = upgrade.power;

				if (!parameters.Contains(upgrade.parameter_id)) 
					parameters.Add(upgrade.parameter_id);
			}

			// maxPower is the base power plus, for each distinct parameter, the stored power of
			// that parameter's highest level. Example: power 100, Damage tops out at level 5 and
			// Clip at level 3, with stored powers 60 and 40, gives 200. The stored value is the
			// per-level maximum, not the parameter's own upgrade power.
			maxPower = power;
			foreach (UpgradeType upType in parameters)
			{
				var maxLevel = upgrades.FindLast(u => u.parameter_id == upType).level;
				maxPower += upgradePowerByLevel[maxLevel];
			}
			

			templateRef = iReference.Find<WeaponTemplateRef>(template_id);
			upgradeStoreItemsByLevel = new Dictionary<int, StoreItemRef>();
			if (!string.IsNullOrEmpty(upgrade_store_id))
			{
				List<StoreItemRef> storeItems = iReference.GetAll<StoreItemRef>();
				foreach (var storeItem in storeItems.FindAll(s => s.item_id == upgrade_store_id))
				{
					// Keyed by the store item's order, so two store items with the same order make
					// Add throw.
					upgradeStoreItemsByLevel.Add(storeItem.order, storeItem);
				}
			}

			// Re-sorting by order before linking decides which candidate GetParentWeaponUpgrade
			// finds first.
			upgrades.Sort((u1, u2) => u1.order.CompareTo(u2.order));
			for (int i = 0; i < upgrades.Count; i++)
			{
				upgrades[i].UpdateLevelLinks(upgrades);
			}

			// The base method runs last, after the upgrades and template have been resolved.
			base.CacheReference(iReference);
		}
		
		/// <summary>
		/// Caches one summed upgrade per parameter. It is filled on first request and never
		/// cleared.
		/// </summary>
		private Dictionary<UpgradeType, WeaponUpgradeRef> _sumUpgradePerParameter = new Dictionary<UpgradeType, WeaponUpgradeRef>();						
		/// <summary>
		/// Builds a fresh WeaponUpgradeRef with value 0 and count 0, then folds every upgrade into
		/// it with Add in the current list order, which is order-sorted after CacheReference. Later
		/// changes to upgrades are not reflected once a parameter is cached. upgrades must already
		/// be set by CacheReference.
		/// </summary>
		public WeaponUpgradeRef GetSumUpgradeForParameterId(UpgradeType parameter_type)
		{
			WeaponUpgradeRef upgrade;
			if (!_sumUpgradePerParameter.TryGetValue(parameter_type, out upgrade))
			{
				upgrade = new WeaponUpgradeRef();
				upgrade.parameter_id = parameter_type;
				upgrades.ForEach(u => upgrade.Add(u));

				_sumUpgradePerParameter[parameter_type] = upgrade;
			}
			return upgrade;
		}
		#endregion
	}
	#endregion PLAYER_WEAPON
	
	#region PLAYER_WEAPON_EFFECT
	/// <summary>
	/// Visual effect settings for a player weapon: shader names, background prefabs, and three
	/// groups of shader float parameters kept both raw and parsed.
	/// </summary>
	public class PlayerWeaponEffectRef : EntityRef
	{
		public string modelShader;
		public string scopeModelShader;
		public string storeIconShader;
		public string hiBGPrefab;
		public string hiBGColoredPrefab;
		public string siBGPrefab;
		public string siBGColoredPrefab;
		public string smStaticBGPrefab;
		public string smRotationBGObjects;

		/// <summary>
		/// Raw "name|value" strings. CacheReference parses each group into the matching dictionary
		/// below.
		/// </summary>
		public List<string> mShaderFloatParameters = new List<string>();
		public List<string> smShaderFloatParameters = new List<string>();
		public List<string> siShaderFloatParameters = new List<string>();

		public Dictionary<string, float> mShaderFloatParametersAndValues = new Dictionary<string, float>();
		public Dictionary<string, float> smShaderFloatParametersAndValues = new Dictionary<string, float>();
		public Dictionary<string, float> siShaderFloatParametersAndValues = new Dictionary<string, float>();

		/// <summary>
		/// Each entry has the form "name|value", for example "_Glow|0.5" gives _Glow -&gt; 0.5. A
		/// duplicate name throws on Add. The value is parsed with the invariant culture's float
		/// format.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			// An entry without "|" makes splitPair[1] throw. Because the dictionaries keep their
			// earlier entries, a second call fails on the first repeated name.
			for (int i = 0; i < mShaderFloatParameters.Count; i++)
			{
				string pair = mShaderFloatParameters[i];
				string[] splitPair = pair.Split("|".ToCharArray());
				mShaderFloatParametersAndValues.Add(splitPair[0], float.Parse(splitPair[1], CultureInfo.InvariantCulture));
			}

			for (int i = 0; i < smShaderFloatParameters.Count; i++)
			{
				string pair = smShaderFloatParameters[i];
				string[] splitPair = pair.Split("|".ToCharArray());
				smShaderFloatParametersAndValues.Add(splitPair[0], float.Parse(splitPair[1], CultureInfo.InvariantCulture));
			}

			for (int i = 0; i < siShaderFloatParameters.Count; i++)
			{
				string pair = siShaderFloatParameters[i];
				string[] splitPair = pair.Split("|".ToCharArray());
				siShaderFloatParametersAndValues.Add(splitPair[0], float.Parse(splitPair[1], CultureInfo.InvariantCulture));
			}
		}
	}
	#endregion

	#region PLAYER_WEAPON_TYPE

	/// <summary>
	/// Localised name for a weapon category.
	/// </summary>
	public class PlayerWeaponTypeRef : EntityRef, ILocRef
	{
		public string lid { get; set; }
		public WeaponType weapon_type;
	}
	#endregion

	#endregion

}
