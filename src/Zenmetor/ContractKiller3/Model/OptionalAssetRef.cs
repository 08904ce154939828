/*
 * Plain record of an asset path, a tag, an equipped-skin id and the id of the pack it belongs to.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class OptionalAssetRef : EntityRef, IPackRef
	{
		public string path;
		
		public string tag;
		
		public string for_equipped_skin;
		
		public OptionalAssetRef() : base()
		{
		}
		
		public string pack_id { get; set; }
	}
}
