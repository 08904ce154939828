using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// The body of a sentry turret: its head (Head) turns to a point in the given time, and while
	/// the barrels spin it calls the shot back at every interval.
	/// </summary>
	public class SentryGunModel : MonoBehaviour, ISentryGunModel
	{
		public Transform Head;

		Quaternion _turnFrom;
		Quaternion _turnTo;
		float _turnTime;
		float _turnElapsed;
		Action _onTurned;
		float _shotInterval;
		float _nextShot;
		Action _onShot;

		public void StartSleep()
		{
			Stop();
		}

		public void StartIdle()
		{
			_onShot = null;
		}

		public void StartDeath()
		{
			Stop();
		}

		public void Rotate(Vector3 target, float rotationTime, Action onStarted, Action onFinished)
		{
			Vector3 toTarget = target - Head.position;
			_turnFrom = Head.rotation;
			_turnTo = toTarget.sqrMagnitude > 0f ? Quaternion.LookRotation(toTarget) : Head.rotation;
			_turnTime = rotationTime;
			_turnElapsed = 0f;
			_onTurned = onFinished ?? delegate { };
			if (onStarted != null)
				onStarted();
		}

		public void StartShoot(float interval, Action onShot)
		{
			_shotInterval = interval;
			_nextShot = 0f;
			_onShot = onShot;
		}

		void Stop()
		{
			_onTurned = null;
			_onShot = null;
		}

		void Update()
		{
			if (_onTurned != null)
			{
				_turnElapsed += Time.deltaTime;
				Head.rotation = Quaternion.Slerp(_turnFrom, _turnTo, _turnTime > 0f ? _turnElapsed / _turnTime : 1f);
				if (_turnElapsed >= _turnTime)
				{
					Action turned = _onTurned;
					_onTurned = null;
					turned();
				}
			}

			if (_onShot != null && (_nextShot -= Time.deltaTime) <= 0f)
			{
				_nextShot += _shotInterval;
				_onShot();
			}
		}
	}
}
