using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A rocket or grenade in flight. It is made at a mount, thrown, and flies straight on: it reaches
	/// its destination at the end of the thrown vector (the point it was aimed at), at the first thing
	/// it hits on the way, at the target unit when one is given, or when its lifetime ends.
	/// ReachedDestinationEvent then runs once and the object goes.
	/// </summary>
	public class ThrowableObject : MonoBehaviour
	{
		const float TARGET_REACH_DISTANCE = 0.5f;

		public event Action<ThrowableObject> ReachedDestinationEvent;

		Vector3 _direction;
		float _velocity;
		float _distanceLeft;
		float _timeLeft;
		Unit _target;

		public bool isFlying { get; private set; }

		/// <summary>
		/// Makes the object from its prefab; an object without a prefab is a bare one of the same
		/// name.
		/// </summary>
		public static ThrowableObject Create(string prefabPath)
		{
			GameObject go = Utils.LoadAndInstantiate(prefabPath);
			if (go == null)
				go = new GameObject(System.IO.Path.GetFileNameWithoutExtension(prefabPath));

			ThrowableObject throwable = go.GetComponent<ThrowableObject>();
			if (throwable == null)
				throwable = go.AddComponent<ThrowableObject>();
			return throwable;
		}

		public void AttachTo(Transform mount)
		{
			AttachTo(mount, Vector3.zero, Quaternion.identity);
		}

		public void AttachTo(Transform mount, Vector3 localPosition, Quaternion localRotation)
		{
			transform.parent = mount;
			transform.localPosition = localPosition;
			transform.localRotation = localRotation;
		}

		/// <summary>
		/// Lets go of the mount, keeping the place in the world.
		/// </summary>
		public void Detach()
		{
			transform.parent = null;
		}

		public void Throw(Vector3 direction, Unit target, float velocity, float timeToLive)
		{
			_direction = direction.sqrMagnitude > 0f ? direction.normalized : transform.forward;
			_distanceLeft = direction.magnitude;
			_velocity = velocity;
			_timeLeft = timeToLive;
			_target = target;
			transform.forward = _direction;
			isFlying = true;
		}

		void Update()
		{
			if (!isFlying)
				return;

			_timeLeft -= Time.deltaTime;
			float step = _velocity * Time.deltaTime;
			if (_target != null)
			{
				Vector3 toTarget = _target.aimPoint - transform.position;
				_direction = toTarget.normalized;
				_distanceLeft = toTarget.magnitude;
			}

			RaycastHit hit;
			if (Physics.Raycast(new Ray(transform.position, _direction), out hit, step))
			{
				transform.position = hit.point;
				Reach();
			}
			else if (step >= _distanceLeft - (_target != null ? TARGET_REACH_DISTANCE : 0f))
			{
				transform.position += _direction * _distanceLeft;
				Reach();
			}
			else
			{
				transform.position += _direction * step;
				_distanceLeft -= step;
				if (_timeLeft <= 0f)
					Reach();
			}
		}

		void Reach()
		{
			isFlying = false;
			var reached = ReachedDestinationEvent;
			ReachedDestinationEvent = null;
			if (reached != null)
				reached(this);
			Destroy(gameObject);
		}
	}
}
