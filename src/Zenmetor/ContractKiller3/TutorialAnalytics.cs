using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Logs the tutorial's progress events (group "TUT"). While gameplay runs on a device whose
	/// quality settings turn runtime analytics off, the events wait in a queue that the end of the
	/// mission sends (TryProcessQueue).
	/// </summary>
	public class TutorialAnalytics
	{
		/// <summary>
		/// The name is the event: the part before the first '_' is the tutorial part, the rest
		/// the action, e.g. TCONT6_DRONE_FUSE is action DRONE_FUSE of part TCONT6.
		/// </summary>
		public enum Step
		{
			TUI3_UPGRADE,
			TCONT6_DRONE_UPGR,
			TCONT6_DRONE_INV,
			TCONT6_DRONE_EQUIP,
			TCONT6_DRONE_UPGRADE,
			TCONT6_DRONE_ADD,
			TCONT6_DRONE_FUSE,
			TCONT6_DRONE_TC,
		}

		private readonly List<Step> _queue = new List<Step>();

		public void Process(Step step)
		{
			if (Env.flags.Has(EnvFlags.GameplayRunning) && Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics)
			{
				_queue.Add(step);
				return;
			}

			Send(step);
		}

		/// <summary>
		/// Sends the queued events in their order; does nothing while gameplay still runs.
		/// </summary>
		public void TryProcessQueue()
		{
			if (Env.flags.Has(EnvFlags.GameplayRunning))
				return;

			List<Step> queued = new List<Step>(_queue);
			_queue.Clear();
			foreach (Step step in queued)
				Send(step);
		}

		private static void Send(Step step)
		{
			string name = step.ToString();
			int separator = name.IndexOf('_');
			string part = name.Substring(0, separator);
			string action = name.Substring(separator + 1);

			Env.gameAnalytics.LogEvent("TUT", part, action, name, null, null, Services.GameAnalytics.Merge(
				Analytics.Data.GetDataGroupPLST(false),
				Analytics.Data.GetDataGroupNAV()
			), true);
		}
	}
}
