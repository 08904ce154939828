using System.Collections.Generic;
using Zenmetor.Plugins.AInAppPurchase;

/// <summary>
/// The platform services: ads and offers, and downloadable content.
/// </summary>
public static partial class Env
{
	public static Services.Playhaven playhaven;
	public static Services.VideoAds videoAds;
	public static Services.DLCFlow dlc;

	/// <summary>
	/// The store's receipts by SKU, kept from their arrival until the purchase is granted and the
	/// receipt confirmed.
	/// </summary>
	public static Dictionary<string, ReceiptReceivedEventArgs> androidreceipt = new Dictionary<string, ReceiptReceivedEventArgs>();
}
