/*
 * Guard unit data on top of the inherited unit fields: shot, vision cone, explosion, firing,
 * behaviour and corpse timing values. Its defaults are one pellet per shot, cone lengths of 10,
 * base widths of 1 and angles of 180.
 */
using System.Linq;

namespace Zenmetor.ContractKiller3.Model
{
	public class GuardRef : DefensiveUnitRef, IBaseDamageRef, IDamageRef
	{
		public int pellets_per_shot = 1;

		public float cover_damage_value;

		public float vision_cone_length = 10f;

		public float vision_cone_base_width = 1f;

		public float vision_cone_angle = 180f;

		public float vision_cone_player_moving_length = 10f;

		public float vision_cone_player_moving_base_width = 1f;

		public float vision_cone_player_moving_angle = 180f;

		public float explosion_inner_radius;

		public float explosion_outer_radius;

		public float outer_damage;

		public string prefab_third_view;

		public int bullets_in_burst;

		public float fire_rate;

		public float reload_time;

		public int clip_size;

		public float dispersion;

		public bool headshot_immune;

		public string behaviour;

		public float peace_time_on_node;

		public float peace_moving_speed;

		public float ragdoll_bake_time;

		public float corpse_disappearance_time;

		public GuardRef() : base()
		{
		}
		
		public bool is_stun { get; set; }

		public float damage_value { get; set; }

		/// <summary>
		/// Splits behaviour on commas, drops empty pieces, then trims each piece. For example,
		/// "patrol, ,idle," gives "patrol", "", "idle": the whitespace-only piece passes the filter
		/// and becomes empty after trimming. A new array is built on each read, and a null
		/// behaviour throws.
		/// </summary>
		public string[] behaviour_list
		{
			get
			{
				string[] result = Enumerable.ToArray(Enumerable.Where(this.behaviour.Split(new char[]
				{
					','
				}), (string s) => s.Length > 0));
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = result[i].Trim();
				}
				return result;
			}
		}
	}
}
