/*
 * Implements the sender with no platform behind it. Authentication always fails by calling onFail,
 * IsAuthenticated is always false, and reporting, reset and show do nothing.
 */
using System;
using Zenmetor;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class AchievementsSender_Editor : IAchievementsSender
	{
		public AchievementsSender_Editor()
		{
		}

		#region IAchievementsSender implementation

		public void Authenticate(Action onSuccess, Action onFail)
		{
			if (onFail != null)
			{
				onFail();
			}
		}

		public bool IsAuthenticated { get { return false; } }

		public void ReportProgress(AchievementRef achievementRef, float percentage)
		{
		}

		public void Reset()
		{
		}

		public void Show()
		{
		}

		#endregion
	}
}
