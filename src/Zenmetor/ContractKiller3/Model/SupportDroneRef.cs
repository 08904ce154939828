/*
 * Support drone record with prefab paths for player, enemy and store use; sound ids for movement,
 * each weapon kind, death and idle; a text id; and a list of fuse redirects.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class SupportDroneRef : EntityRef
	{
		public string prefab_player;

		public string prefab_enemy;

		public string prefab_store;

		public SupportDroneRef() : base()
		{

		}

		public string move_sound_id { get; set; }

		public string shoot_minigun_sound_id { get; set; }

		public string shoot_rocket_launcher_sound_id { get; set; }

		public string shoot_shield_gun_sound_id { get; set; }

		public string shoot_heal_gun_sound_id { get; set; }

		public string death_sound_id { get; set; }

        public string idle_sound_id { get; set; }

		public string lid { get; set; }

		public List<RedirectType> fuse_redirects { get; set; }

		/// <summary>
		/// Adds nothing to the base behaviour.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}
	}
}
