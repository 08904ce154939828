/*
 * Category entity record with description and requirement text keys, a store flag, an icon path
 * and a lid.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class CategoryRef : EntityRef, ILocRef
	{
        public string lid_description;
        public string lid_higher_power_required;

        public bool in_store;
        public string icon_path;

        public string lid { get; set; }
	}
}
