/*
 * Drone weapon record holding a slot number, prefabs, an icon, a weapon kind and combat values
 * (damage, rpm, burst size, explosion radius, rocket aim time and cover damage multiplier). It
 * also holds a pack id, sound ids, two tier values, a star rating and fuse redirects. It keeps
 * only the base CacheReference behaviour.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class SupportDroneWeaponRef : EntityRef, IAlwaysAddableRef, IPackRef, IStarsRef
	{
		public int slot_number;
		
		public string prefab_player;
		
		public string prefab_enemy;
		
		public string prefab_store_model;
		
		public string store_icon;
		
		public DroneWeaponType weapon_type;
		
		public float damage;
		
		public float rpm;
		
		public int bullets_per_burst;
		
		public float explosion_radius;
		
		public float rocket_aim_duration;
		
		public float rocket_cover_damage_multiplier;

		public SupportDroneWeaponRef() : base()
		{
			
		}

		public string pack_id { get; set; }

		public string shoot_sound_id { get; set; }

		public string hit_sound_id { get; set; }

		public float tier_for_formula { get; set; }

		public float tier_for_fuse_conversion_formula { get; set; }

		public float stars { get; set; }

		public List<RedirectType> fuse_redirects { get; set; }

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}
	}
}
