using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The platform's achievements service, to which the Achievements service reports progress.
	/// </summary>
	public interface IAchievementsSender
	{
		void Authenticate(Action onSuccess, Action onFail);

		bool IsAuthenticated { get; }

		void ReportProgress(AchievementRef achievementRef, float percentage);

		void Reset();

		/// <summary>
		/// Opens the platform's achievements view.
		/// </summary>
		void Show();
	}
}
