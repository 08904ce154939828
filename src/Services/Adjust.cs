/*
 * Wraps attribution tracking. Init reads the live flag and the event tokens from the environment
 * config and starts the tracker. After that, Purchase reports purchases with the stored IAP token
 * and TutorialComplete logs a named event.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.Crittercism;
using Zenmetor.Localization;

namespace Services
{
	public class Adjust : Service
    {
		private bool live;
		private string appToken;
		private string iapEventToken;
		private string tutorialEventToken;

		public Adjust()
		{}

		public void TutorialComplete()
		{
			Zenmetor.Plugins.AStats.Adjust.LogEvent("tutorial_complete");
		}

		public void Purchase(int price)
		{
			// Uses the token set by Init; before Init has run, the token is null.
			Zenmetor.ZenmetorAdjust.TrackSuccessfulPurchase(price, iapEventToken);
		}

		public string Sandbox
		{
			// Returns the inverse of live, matching the !live value passed to ZenmetorAdjust.Init.
			get {return (live)?"No":"Yes";}
		}

		public string AppToken
		{
			get {return appToken;}
		}

		public string IapToken
		{
			get {return iapEventToken;}
		}

		public string TutorialToken
		{
			get {return tutorialEventToken;}
		}

		public void Init( DCPGetEnvironment.Result result)
		{
			live = result.environmentState.zenmetorAdjustLive;
			// Missing tokens become empty strings, so later calls never receive null.
			appToken = result.environmentState.zenmetorAdjustAppToken != null ? result.environmentState.zenmetorAdjustAppToken : string.Empty;
			iapEventToken = result.environmentState.zenmetorAdjustIapEventToken != null ? result.environmentState.zenmetorAdjustIapEventToken : string.Empty;
			tutorialEventToken = result.environmentState.zenmetorAdjustTutorialEventToken != null ? result.environmentState.zenmetorAdjustTutorialEventToken : string.Empty;

			Zenmetor.ZenmetorAdjust.Init(appToken, !live);
		}
	}
}
