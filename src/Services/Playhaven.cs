using System;
using Zenmetor.ContractKiller3;
using Zenmetor.PlayHavenInterface;

namespace Services
{
	/// <summary>
	/// PlayHaven content (cross-promotion and offers) at the game's placements: the game launch, the
	/// store and the bank opening and closing, mission results, a shortage of hard currency, and its
	/// purchase tracking. PlayHaven can't be reached in this build: every content request finds
	/// nothing to show, and the requests are only logged.
	/// </summary>
	public class Playhaven : Service
	{
		private Action _nextOnGUI;
		private bool _skipNextGameLaunch;

		public override void StartUp()
		{
			base.StartUp();
			RequestContent("game_launch");
		}

		/// <summary>
		/// Coming back to the game counts as a launch, unless the game itself sent the player away
		/// (an ad) and asked to skip it.
		/// </summary>
		public override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			if (pause)
			{
				return;
			}
			if (_skipNextGameLaunch)
			{
				_skipNextGameLaunch = false;
				return;
			}
			RequestContent("game_launch");
		}

		/// <summary>
		/// The action runs when the next screen opens (NextPlayhavenOnGUI); a later call replaces it.
		/// </summary>
		public void SetNextPlayhavenOnGUI(Action action)
		{
			_nextOnGUI = action;
		}

		/// <summary>
		/// Runs the action set for the next screen, once.
		/// </summary>
		public void NextPlayhavenOnGUI()
		{
			Action action = _nextOnGUI;
			_nextOnGUI = null;
			if (action != null)
			{
				action();
			}
		}

		public void SkipNextGameLaunch()
		{
			_skipNextGameLaunch = true;
		}

		/// <summary>
		/// Drops a content request still waiting for its answer; requests are answered at once here,
		/// so none is ever waiting.
		/// </summary>
		public void CancelRequest()
		{
		}

		/// <summary>
		/// Content shown for one screen is not carried over to the next.
		/// </summary>
		public void ChangeScreens(BaseScreen previous, BaseScreen next)
		{
			CancelRequest();
		}

		/// <summary>
		/// After the count-th win of the mission in this session.
		/// </summary>
		public void MissionSuccess(string missionId, int count)
		{
			RequestContent("mission_success_" + count, missionId);
		}

		/// <summary>
		/// After the count-th loss of the mission in this session.
		/// </summary>
		public void MissionFailure(string missionId, int count)
		{
			RequestContent("mission_failure_" + count, missionId);
		}

		public void StoreLaunch()
		{
			RequestContent("store_launch");
		}

		public void StoreClose()
		{
			RequestContent("store_close");
		}

		public void BankLaunch()
		{
			RequestContent("bank_launch");
		}

		public void BankClose()
		{
			RequestContent("bank_close");
		}

		public void MoreGames()
		{
			RequestContent("more_games");
		}

		public void InsufficientFundsHC()
		{
			RequestContent("insufficient_funds_hc");
		}

		public void IAPCanceled()
		{
			RequestContent("iap_canceled");
		}

		public void OfferwallClosed()
		{
			RequestContent("offerwall_closed");
		}

		public void SendIapTrackingRequest(string productId, PurchaseResult result)
		{
			ADebug.Log("DDD: Playhaven: purchase of " + productId + " ended with " + result + " (not tracked)");
		}

		private void RequestContent(string placement, string context = null)
		{
			ADebug.Log("DDD: Playhaven: no content for " + placement + (context != null ? " (" + context + ")" : string.Empty));
		}
	}
}
