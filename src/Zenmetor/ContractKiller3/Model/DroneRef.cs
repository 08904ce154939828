/*
 * Holds a drone unit's data on top of the inherited unit fields: its kind, stun flag, link, damage
 * values and radii, fire rate, spin-up and rotation times, min/max ranges for shooting intervals,
 * shooting durations and relocation intervals, sound ids and a rebate value. It has no logic;
 * every member is a plain settable value.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class DroneRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef, IDroneSoundRef
	{
		public DroneRef() : base()
		{
		}

		public DroneType drone_type { get; set; }

		public bool is_stun { get; set; }

		public float dispersion { get; set; }

		public string drone_link { get; set; }

		public float damage_value { get; set; }
		
		public float damage_through_cover { get; set; }
		
		public float damage_reduced { get; set; }
		
		public float full_dmg_radius { get; set; }
		
		public float reduced_dmg_radius { get; set; }
		
		public float fire_rate { get; set; }
		
		public float spin_up_time { get; set; }
		
		public float rotation_time { get; set; }
		
		public float shooting_interval_min { get; set; }

		public float shooting_interval_max { get; set; }

		public float shooting_duration_min { get; set; }

		public float shooting_duration_max { get; set; }

		public float relocation_interval_min { get; set; }

		public float relocation_interval_max { get; set; }

		public string activate_sound_id { get; set; }

		public string death_sound_id { get; set; }

		public string idle_sound_id { get; set; }

		public string move_sound_id { get; set; }

		public int rebate_tc { get; set; }
	}
}
