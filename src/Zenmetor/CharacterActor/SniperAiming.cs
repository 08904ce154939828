using System;
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// A sniper's slow aim: TargetPosition slides from where the aim starts to the target over the
	/// aiming time, following the target as it moves, and onComplete runs once when the time is up.
	/// </summary>
	public class SniperAiming : MonoBehaviour
	{
		Func<Vector3> _targeter;
		Action _onComplete;
		Vector3 _startPosition;
		float _aimingTime;
		float _elapsed;

		public bool isAiming { get; private set; }

		public Vector3 TargetPosition { get; private set; }

		public void StartAiming(Func<Vector3> targeter, float aimingTime, Action onComplete)
		{
			_targeter = targeter;
			_onComplete = onComplete;
			_aimingTime = Mathf.Max(0f, aimingTime);
			_elapsed = 0f;
			// The aim starts a little off the target and closes in.
			_startPosition = targeter() + UnityEngine.Random.insideUnitSphere;
			TargetPosition = _startPosition;
			isAiming = true;
		}

		public void StopAiming()
		{
			isAiming = false;
			_targeter = null;
			_onComplete = null;
		}

		void Update()
		{
			if (!isAiming)
				return;

			_elapsed += Time.deltaTime;
			float t = _aimingTime > 0f ? Mathf.Clamp01(_elapsed / _aimingTime) : 1f;
			TargetPosition = Vector3.Lerp(_startPosition, _targeter(), t);

			if (t >= 1f)
			{
				var onComplete = _onComplete;
				_onComplete = null;
				// Aiming goes on at the target until StopAiming.
				_startPosition = TargetPosition;
				_aimingTime = 0f;
				if (onComplete != null)
					onComplete();
			}
		}
	}
}
