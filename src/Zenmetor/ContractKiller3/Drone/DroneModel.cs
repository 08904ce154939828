using System;
using UnityEngine;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3.Drone
{
	/// <summary>
	/// The body of a drone: it flies to a point (or after a transform), speeding up to its speed and,
	/// with smooth stop, slowing down before it arrives; it can lock on a target and fire.
	/// </summary>
	public class DroneModel : MonoBehaviour, IDroneModel
	{
		/// <summary>
		/// The drone slows down within this distance of the point when smooth stop is on.
		/// </summary>
		const float BRAKING_DISTANCE = 2f;
		const float ARRIVE_DISTANCE = 0.05f;

		public float acceleration = 5f;

		protected DestructibleActor _target;
		protected bool _isMoving;
		protected Vector3 _targetPosition;
		protected Quaternion _targetRotation = Quaternion.identity;
		protected float _currentSpeed;
		protected float _speed = 5f;
		protected float _angleSpeed = 180f;

		Transform _targetTransform;
		bool _smoothStop = true;
		Action _onArrived;
		Action _onFiringFinished;

		public DroneModelStates State { get; private set; }

		public void StartSleep()
		{
			Stop();
			State = DroneModelStates.Sleep;
		}

		public void StartIdle()
		{
			State = DroneModelStates.Idle;
		}

		public void StartDeath()
		{
			Stop();
			StopFiring();
			_target = null;
			State = DroneModelStates.Dead;
		}

		public void StartMoveToPosition(Vector3 target, Quaternion targetRotation, float speed, Action onArrived)
		{
			_targetTransform = null;
			StartMove(target, targetRotation, speed, onArrived);
		}

		public void StartMoveToTransform(Transform target, Quaternion targetRotation, float speed, Action onArrived)
		{
			_targetTransform = target;
			StartMove(target.position, targetRotation, speed, onArrived);
		}

		/// <summary>
		/// Fires until StopFiring; onFinished runs then.
		/// </summary>
		public void StartFiring(Action onFinished, bool isWeak)
		{
			if (State == DroneModelStates.Dead)
				return;

			_onFiringFinished = onFinished;
			State = isWeak ? DroneModelStates.ShootingWeak : DroneModelStates.ShootingHard;
		}

		public void StopFiring()
		{
			if (State == DroneModelStates.ShootingWeak || State == DroneModelStates.ShootingHard)
				State = DroneModelStates.Idle;

			var onFinished = _onFiringFinished;
			_onFiringFinished = null;
			if (onFinished != null)
				onFinished();
		}

		public void SetSpeed(float speed)
		{
			_speed = speed;
		}

		public void SetSmoothStop(bool smoothStopEnabled)
		{
			_smoothStop = smoothStopEnabled;
		}

		/// <summary>
		/// The drone faces the target while it is locked; null lets it go.
		/// </summary>
		public void LockTarget(DestructibleActor target)
		{
			_target = target;
		}

		public string DebugStatus()
		{
			return string.Format("{0} moving:{1} speed:{2:0.0}/{3:0.0}", State, _isMoving, _currentSpeed, _speed);
		}

		void StartMove(Vector3 target, Quaternion targetRotation, float speed, Action onArrived)
		{
			_targetPosition = target;
			_targetRotation = targetRotation;
			_speed = speed;
			_onArrived = onArrived;
			_isMoving = true;
		}

		void Stop()
		{
			_isMoving = false;
			_currentSpeed = 0f;
			_onArrived = null;
			_targetTransform = null;
		}

		protected virtual void LateUpdate()
		{
			if (!_isMoving)
				return;

			if (_targetTransform != null)
				_targetPosition = _targetTransform.position;

			Vector3 toTarget = _targetPosition - transform.position;
			float distance = toTarget.magnitude;

			float wantedSpeed = _speed;
			if (_smoothStop && distance < BRAKING_DISTANCE)
				wantedSpeed = Mathf.Max(_speed * distance / BRAKING_DISTANCE, 0.5f);
			_currentSpeed = Mathf.MoveTowards(_currentSpeed, wantedSpeed, acceleration * Time.deltaTime);

			float step = _currentSpeed * Time.deltaTime;
			if (distance <= Mathf.Max(step, ARRIVE_DISTANCE))
			{
				transform.position = _targetPosition;
				var onArrived = _onArrived;
				Stop();
				if (onArrived != null)
					onArrived();
				return;
			}

			transform.position += toTarget / distance * step;
		}
	}
}
