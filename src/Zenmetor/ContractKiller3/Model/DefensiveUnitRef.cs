/*
 * Abstract base for unit records. It holds the class, appearance tag, prefab paths, power, health,
 * type, level and sound ids that the guard, drone and sentry gun records inherit.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public abstract class DefensiveUnitRef : EntityRef, ILevelRef, IShootSoundRef, ITypeRef
	{
		public string enemyClass;
		
		public UpgradableType upgradable_type;
		
		public string enemy_appearance_tag;
		
		public string prefab_path;
		
		public string head_prefab_path;
		
		public string body_prefab_path;
		
		public string legs_prefab_path;
		
		public int power;
		
		public float health;
		
		protected DefensiveUnitRef() : base()
		{
		}
		
		public string type { get; set; }

		public int level { get; set; }

		public string reload_sound_id { get; set; }
		
		public string shoot_sound_id { get; set; }
	}
}
