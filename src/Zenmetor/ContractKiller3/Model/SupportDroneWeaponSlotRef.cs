/*
 * Ties a slot number to a drone weapon kind and a text id; it adds nothing to the base caching.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class SupportDroneWeaponSlotRef : EntityRef
	{
		public int slot_number;
		
		public DroneWeaponType weapon_type;
		
		public string lid;
		
		public SupportDroneWeaponSlotRef() : base()
		{
		}
		
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
		}
	}
}
