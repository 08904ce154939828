/*
 * Once per second, shows the time left until the endless mode lock ends as an
 * hours:minutes:seconds countdown, and hides the timer object once that moment has passed.
 */
namespace Zenmetor.ContractKiller3
{
	using System;
	using UnityEngine;

	public class EndlessRedirectButton: MonoBehaviour 
	{
		public LabelLocalization label;
		public GameObject timer;

		DoRarely _updateRarely = new DoRarely();

		private void Start()
		{
			Process();
		}

		private void Update()
		{
			if (_updateRarely.DoEvery(1))
				Process();
		}

		void Process()
		{
			var endlessRules = Env.play.rules.GetEndlessModeRules();
			TimeSpan timeTillFreeWeek = endlessRules.GetEndlessModeLockEndTime() - Env.serverTime.UtcNow;
			if (timeTillFreeWeek >= TimeSpan.Zero)
			{
				if (!timer.activeSelf)
					timer.SetActive(true);
				// TotalHours is used for hours, so a span over a day shows as, for example,
				// 26:05:09 instead of wrapping to 02.
				label.nonLocalizedText = string.Format(
						"{0:00}:{1:00}:{2:00}",
						(int)timeTillFreeWeek.TotalHours,
						timeTillFreeWeek.Minutes,
						timeTillFreeWeek.Seconds
				);
			}
			else if (timer.activeSelf)
					timer.SetActive(false);
		}
	}
}
