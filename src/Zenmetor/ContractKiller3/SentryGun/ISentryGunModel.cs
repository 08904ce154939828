using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// The body of a sentry turret: its pose, its turning and its barrels.
	/// </summary>
	public interface ISentryGunModel
	{
		void StartSleep();

		void StartIdle();

		void StartDeath();

		/// <summary>
		/// Turns to face the target in rotationTime; onStarted runs when the turn begins, onFinished
		/// when it is done.
		/// </summary>
		void Rotate(Vector3 target, float rotationTime, Action onStarted, Action onFinished);

		/// <summary>
		/// Spins the barrels; onShot runs every interval while they spin, until StartIdle.
		/// </summary>
		void StartShoot(float interval, Action onShot);
	}
}
