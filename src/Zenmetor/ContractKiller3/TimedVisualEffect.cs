/*
 * Calls Finish once, on the first frame at or after LifeTime seconds past Start; _finished stops
 * repeat calls.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class TimedVisualEffect : VisualEffect
	{
		public float LifeTime;
		private float _endTime;
		private bool _finished;

		protected override void Start()
		{
			_endTime = Time.time + LifeTime;
		}

		void Update()
		{
			if (!_finished && Time.time >= _endTime)
			{
				Finish();
				_finished = true;
			}
		}
	}
}
