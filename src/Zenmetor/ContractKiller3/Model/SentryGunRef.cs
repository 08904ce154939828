/*
 * Sentry gun unit data on top of the inherited unit fields: stun flag, dispersion, damage values
 * and radii, fire rate, rotation and spin-up times, min/max shooting intervals and durations, and
 * sound ids for rotation, spin-up start, loop and end, activation and death. It has no logic;
 * every member is a plain settable value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class SentryGunRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef
	{
		public SentryGunRef() : base()
		{
		}

		public bool is_stun { get; set; }

		public float dispersion { get; set; }

		public float damage_value { get; set; }

		public float damage_through_cover { get; set; }

		public float damage_reduced { get; set; }

		public float fire_rate { get; set; }

		public float rotation_time { get; set; }

		public float spinup_time { get; set; }

		public float full_dmg_radius { get; set; }

		public float reduced_dmg_radius { get; set; }

		public float shooting_interval_min { get; set; }

		public float shooting_interval_max { get; set; }

		public float shooting_duration_min { get; set; }

		public float shooting_duration_max { get; set; }

		public string rotation_sound_id { get; set; }

		public string spinup_start_sound_id { get; set; }

		public string spinup_end_sound_id { get; set; }

		public string spinup_loop_sound_id { get; set; }
		
		public string activate_sound_id { get; set; }

		public string death_sound_id { get; set; }
	}
}
