using System;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// The MoPub ad network: interstitials are requested by ad unit and, once loaded, shown.
	/// </summary>
	public interface IMoPub
	{
		/// <summary>
		/// Starts loading an interstitial; onFinished runs later (never during this call) with the
		/// request, whose result is null when no ad loaded.
		/// </summary>
		IMoPubInterstitialPrefetch RequestInterstitialAd(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinished);
	}

	/// <summary>
	/// A pending interstitial request.
	/// </summary>
	public interface IMoPubInterstitialPrefetch
	{
		/// <summary>
		/// The loaded ad; null while loading and when none loaded.
		/// </summary>
		IMoPubInterstitial result { get; }
	}

	/// <summary>
	/// A loaded interstitial.
	/// </summary>
	public interface IMoPubInterstitial
	{
		/// <summary>
		/// Shows the ad full screen; onClosed runs when the user closes it.
		/// </summary>
		void Show(Action<IMoPubInterstitial> onClosed);
	}
}
