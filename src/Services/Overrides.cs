using System;
using System.Collections.Generic;
using Zenmetor.AOps;
using Zenmetor.ContractKiller3;

using OngoingPatch = Zenmetor.ContractKiller3.PatchingSchedule<Zenmetor.ContractKiller3.ReferencePatch>.OngoingPatch;

namespace Services
{
	/// <summary>
	/// The timed overrides of the reference (sales, new prices, badges: reference_override). It
	/// watches which overrides are on; when one starts or ends, it refreshes the reference's
	/// entities and announces MessageOverrideChanged, so that the store shows the new values.
	/// </summary>
	public class Overrides : Service
	{
		/// <summary>
		/// Seconds between two looks at the schedule.
		/// </summary>
		private const float CHECK_PERIOD = 1f;

		/// <summary>
		/// The shift of the override schedule's times against the server's time, which the
		/// override timers add. The schedule is written in server time, so it is zero.
		/// </summary>
		public TimeSpan Delta { get; private set; }

		private readonly List<ReferencePatch> _ongoing = new List<ReferencePatch>();
		private float _nextCheckTime;
		private bool _refreshing;

		#region Service

		public override void Update()
		{
			if (_refreshing || Env.realTime.SinceStartup < _nextCheckTime)
			{
				return;
			}
			_nextCheckTime = Env.realTime.SinceStartup + CHECK_PERIOD;

			if (Env.play == null || Env.play.reference == null || Env.play.reference.patchingSchedule == null || Env.serverTime == null)
			{
				return;
			}

			List<OngoingPatch> ongoing = Env.play.reference.patchingSchedule.GetOngoingPatches(Env.serverTime.UtcNow);
			if (IsSame(ongoing))
			{
				return;
			}

			_ongoing.Clear();
			for (int i = 0; i < ongoing.Count; i++)
			{
				_ongoing.Add(ongoing[i].patchContent);
			}

			_refreshing = true;
			Env.play.RefreshAllReferences().Finally(op =>
			{
				_refreshing = false;
				GameMessenger.Get<MessageOverrideChanged>().Send();
			});
		}

		#endregion

		private bool IsSame(List<OngoingPatch> ongoing)
		{
			int count = ongoing == null ? 0 : ongoing.Count;
			if (count != _ongoing.Count)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (ongoing[i].patchContent != _ongoing[i])
				{
					return false;
				}
			}
			return true;
		}
	}
}
