/*
 * Plain data holder for one store-item grant: the item, two flags, an event source and an optional
 * source override.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class AddStoreItemGenericEvent
	{
		public StoreItemRef storeItem;
		public bool fromIap;
		public bool withAnalytic;
		public EventSource eventSource;
		public string sourceOverride;
	}
}
