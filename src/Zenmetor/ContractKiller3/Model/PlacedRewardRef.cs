/*
 * Reward that applies to a range of places, from place_from to place_to.
 */
namespace Zenmetor.ContractKiller3.Model
{
    public class PlacedRewardRef : RewardRef
    {
		public long place_from;
		public long place_to;

		public override void CacheReference(IReference ireference)
		{
	        base.CacheReference(ireference);
	    }
	}
}
