/*
 * Placed reward with a score, a progress value and event tags.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	public class PVPEventRewardRef : PlacedRewardRef
	{
		public long score;
		public float progress;

	    public List<string> event_tags = new List<string>();
    }
}
