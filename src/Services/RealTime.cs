/*
 * Samples Unity's realtimeSinceStartup once per Update and exposes the frame delta and sampled
 * time, so readers within one frame share a single value.
 */
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Реальное время
	/// </summary>
	public class RealTime : Service
	{
		public float Delta { get; private set; }
		public float SinceStartup { get { return _lastUpdateTime; } }

		private float _lastUpdateTime;

		#region Service

		public override void Update()
		{
			base.Update();

			var now = Time.realtimeSinceStartup;
			Delta = now - _lastUpdateTime;
			_lastUpdateTime = now;
		}

		#endregion
	}
}
