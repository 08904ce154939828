using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// What one economy event is about: the item and amount that came or went, the currency paid
	/// or received and where it came from. GameAnalytics fills one per ECO event and the ECO data
	/// group reads it.
	/// </summary>
	public class EconomyContext
	{
		public string itemId;
		public string itemCategoryId;
		public long itemAmount;

		public CountableItemType currencyType;
		public long currencyAmount;
		/// <summary>
		/// Why the currency came (a conversion reports the balance after it).
		/// </summary>
		public EventSource currencySource;

		public StoreItemRef storeItemRef;
		/// <summary>
		/// The item bought; for an upgrade, the upgrade.
		/// </summary>
		public EntityRef purchasedItemRef;
		/// <summary>
		/// The item an upgrade is for (the weapon of a weapon upgrade).
		/// </summary>
		public EntityRef mainItemRef;
		/// <summary>
		/// The event's source as the analytics name it ("IAP", "FUSION", an item id...).
		/// </summary>
		public string sourceName;
	}
}
