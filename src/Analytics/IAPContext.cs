using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// What one IAP event is about: the product, where the purchase started, the store's
	/// transaction and, for a failed purchase, the store's error code.
	/// </summary>
	public class IAPContext
	{
		public enum Origin
		{
			STORE
		}

		/// <summary>
		/// Null when the event is about no product yet (the bank's add currency button).
		/// </summary>
		public IAPRef iap;
		public Origin origin;
		public string transactionId;
		/// <summary>
		/// The purchase failed; failCode is the store's error code.
		/// </summary>
		public bool failed;
		public int failCode;
	}
}
