/*
 * Sentry gun appearance record naming an appearance tag, a navmesh id, a prefab id and its pack.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class SentryGunAppearanceRef : EntityRef, IPackRef
	{
		public string enemy_appearance_tag;
        public string navmesh_id;
		public string prefab_id;
        
        public string pack_id { get; set; }
	}
}
