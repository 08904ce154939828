/*
 * Describes a time-limited offer. It is built from two item pack ids, a duration in hours, a level
 * and a mission id. Caching resolves both pack ids as ItemPackRef.
 */
namespace Zenmetor.ContractKiller3.Model
{
	public class LimitedTimeOfferRef : EntityRef
	{
		public string item_pack_1;

		public string item_pack_2;

		public int duration_hours;

		public int level;

		public string mission_id;

		public override void CacheReference(IReference reference)
		{
			base.CacheReference( reference );
			// to check it
			reference.Get< ItemPackRef >( item_pack_1 );
			reference.Get< ItemPackRef >( item_pack_2 );
		}
	}
}
