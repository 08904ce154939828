namespace Zenmetor.IAP
{
	/// <summary>
	/// A product as the store validated it: its id and its price in the user's currency.
	/// </summary>
	public interface IIAPProduct
	{
		string productIdentifier { get; }

		decimal price { get; }

		string currencyCode { get; }

		/// <summary>
		/// The price as the store formats it for display.
		/// </summary>
		string priceAsString { get; }
	}
}
