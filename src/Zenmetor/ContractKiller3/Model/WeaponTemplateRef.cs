/*
 * Holds one template's shooting, sound and display settings as public fields with no logic of
 * their own. The constructor only calls the EntityRef base, so each field keeps its type's default
 * value (0, false or null) unless something sets it after construction.
 */
namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Shooting parameters shared by player weapons: a PlayerWeaponRef names its template by
	/// template_id and reads all of these through its Get_ accessors.
	/// </summary>
	public class WeaponTemplateRef : EntityRef
	{
		/// <summary>
		/// With nothing set this is 0, which in WeaponType is Undefined.
		/// </summary>
		public WeaponType type;

		public FireType fire_type;

		public bool is_stun;

		public float human_multiplier;

		public float turrets_multiplier;

		public float explosives_multiplier;

		public float fire_rate;

		/// <summary>
		/// clip_size, bullets_per_shot, bullets_in_burst and max_charges are ints; every other
		/// number here is a float.
		/// </summary>
		public int clip_size;

		public float reload_time;

		public float crit_chance;

		public float crit_damage_multiplier;

		public float crit_cooldown;

		public float headshot_damage_multiplier;

		/// <summary>
		/// The dispersion settings come in two parallel groups of five fields, this plain one and
		/// one prefixed zoom_, and maxDispersion keeps its mixed casing, unlike the other names.
		/// </summary>
		public float dispersion;

		public float maxDispersion;

		public float dispersion_inc_by_shot;

		public float dispersion_inc_by_moving;

		public float dispersion_dec_per_sec;

		public float zoom_dispersion;

		public float zoom_maxDispersion;

		public float zoom_dispersion_inc_by_shot;

		public float zoom_dispersion_inc_by_moving;

		public float zoom_dispersion_dec_per_sec;

		public float crosshair_wander;

		/// <summary>
		/// Recoil has the same split as dispersion: five plain fields and five matching zoom_
		/// fields.
		/// </summary>
		public float recoil_vertical;

		public float recoil_vertical_max;

		public float recoil_horizontal;

		public float recoil_horizontal_max;

		public float recoil_dec_per_sec;

		public float zoom_recoil_vertical;

		public float zoom_recoil_vertical_max;

		public float zoom_recoil_horizontal;

		public float zoom_recoil_horizontal_max;

		public float zoom_recoil_dec_per_sec;

		public int bullets_per_shot;

		public int bullets_in_burst;

		public float damage_delta;

		public float zooming_fov;

		public float zooming_fov_max;

		public float fake_zooming_fov_min_multiplier;

		public float fake_zooming_fov_max_multiplier;

		public float bullet_speed;

		public float timeBeforeReloadOnScope;

		public float overheat_time;

		public float cooling_time;

		public float rotate_speed_in_shooting;

		public float delay_before_start_shooting;

		public float delay_after_stop_shooting;

		/// <summary>
		/// Like the other string fields (sound ids, prefab paths, icon, colours), this is null
		/// while unset.
		/// </summary>
		public string explosion_sound_id;

		public float explosion_radius;

		public string throwing_object_path;

		public float throwing_object_lifetime;

		public float throw_strength;

		public bool have_scope;

		public CountableItemType consumableType;

		public string prefab_slider;

		public string prefab_silencer;

		public string shoot_sound_id;

		public string silenced_shoot_sound_id;

		public string reload_sound_id;

		public string shell_case_sound_id;

		public string icon_special;

		public string lid_special;

		public string special_back_color;

		public string special_text_color;

		public float charges_per_second;

		public float damage_multiplier_per_charge;

		public float damage_multiplier_uncharged;

		public int max_charges;

		public float chargingRadius;

		public WeaponTemplateRef() : base()
		{
		}
	}
}
