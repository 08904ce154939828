using System;
using System.Collections;

namespace Zenmetor.MoPub
{
	/// <summary>
	/// MoPub where the network is not available: every request finishes on the next frame without
	/// an ad.
	/// </summary>
	public class MoPub_Dummy : IMoPub
	{
		private CoroutineStarter _coroutineStarter;

		public MoPub_Dummy(CoroutineStarter coroutineStarter)
		{
			_coroutineStarter = coroutineStarter;
		}

		public IMoPubInterstitialPrefetch RequestInterstitialAd(string adUnitId, string keywords, Action<IMoPubInterstitialPrefetch> onFinished)
		{
			Request request = new Request();
			_coroutineStarter.StartCoroutine(FinishNextFrame(request, onFinished));
			return request;
		}

		private IEnumerator FinishNextFrame(Request request, Action<IMoPubInterstitialPrefetch> onFinished)
		{
			yield return null;
			if (onFinished != null)
			{
				onFinished(request);
			}
		}

		private class Request : IMoPubInterstitialPrefetch
		{
			public IMoPubInterstitial result
			{
				get { return null; }
			}
		}
	}
}
