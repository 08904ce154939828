/*
 * Implements the achievement sender with Unity's Social API and Game Center. Authenticate stores
 * the callbacks, enables Game Center's completion banner and starts sign-in. OnAuthenticated runs
 * the matching callback and clears both. Progress is reported only while signed in.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Social : IAchievementsSender
	{
		private class Logger : LoggerSingleton<Logger>
		{
			#region ILogger implementation
			
			public Logger()
			{
				SetLoggerName("Achievements.AchievementsSender_Social");
			}
			
			#endregion
		}

		private Action _onAuthenticationSuccess;
		private Action _onAuthenticationFail;

        public AchievementsSender_Social()
        {
        }

		private void OnAchievementProgressSent(bool succeeded)
		{
		}

		private void OnAuthenticated(bool succeeded)
		{
	        if (succeeded)
	        {
				if (_onAuthenticationSuccess != null)
				{
					_onAuthenticationSuccess();
				}
	        }
	        else
	        {
				if (_onAuthenticationFail != null)
				{
					_onAuthenticationFail();
				}
	        }

			// Clearing after use means each callback fires at most once. A second Authenticate
			// before the first completes overwrites the pending callbacks.
			_onAuthenticationSuccess = null;
			_onAuthenticationFail = null;
		}

		#region IAchievementsSender implementation

		public void Authenticate(Action onSuccess, Action onFail)
		{
			_onAuthenticationSuccess = onSuccess;
			_onAuthenticationFail = onFail;

			GameCenterPlatform.ShowDefaultAchievementCompletionBanner(true);
			Social.localUser.Authenticate(OnAuthenticated);
		}

		public bool IsAuthenticated { get { return Social.localUser.authenticated; } }

		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
			// Reports made while signed out are dropped, not queued; Achievements re-sends all
			// progress after sign-in.
			if (!Social.localUser.authenticated)
			{
				return;
			}

			// Reports under the achievement's lid.
			Social.ReportProgress(achievementRef.lid, percentage, OnAchievementProgressSent);
		}

		public void Reset()
		{
			GameCenterPlatform.ResetAllAchievements(null);
		}

		public void Show()
		{
			Social.ShowAchievementsUI();
		}

		#endregion
	}
}
