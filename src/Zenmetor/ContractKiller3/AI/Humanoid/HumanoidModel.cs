using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.AI.Humanoid
{
	/// <summary>
	/// The humanoid body of an enemy: it moves the unit's transform and keeps the pose it is in as a
	/// mode object (CurrentMode). The animation itself is the engine's; here every pose change takes
	/// POSE_CHANGE_TIME, motion goes at a fixed speed and actions last their set time. Tick drives it
	/// (HumanoidModelMB calls it every frame); callbacks never run inside the call that asked for
	/// them.
	/// </summary>
	public class HumanoidModel : IHumanoidModel
	{
		public const float POSE_CHANGE_TIME = 0.3f;
		public const float WALK_SPEED = 1.5f;
		public const float RUN_SPEED = 4.0f;
		public const float ACTION_TIME = 1.0f;

		readonly Transform _transform;

		public HumanoidModel(Transform transform)
		{
			_transform = transform;
		}

		/// <summary>
		/// The pose the humanoid is in: a HumanoidModel_Idle, _Covered, _Shooting, _Motion or
		/// _MotionShooting; null before the first pose.
		/// </summary>
		public HumanoidModelMode CurrentMode { get; private set; }

		public AIHumanoidWeaponGrip grip { get; private set; }

		public bool hipShooting { get; private set; }

		public int hitCount { get; private set; }

		public Vector3 position
		{
			get { return _transform.position; }
		}

		public Vector3 direction
		{
			get { return _transform.forward; }
		}

		internal Transform transform
		{
			get { return _transform; }
		}

		public void Init(Vector3 position, Vector3 direction, AIHumanoidWeaponGrip grip, bool hipShooting)
		{
			_transform.position = position;
			if (direction.sqrMagnitude > 0f)
				_transform.forward = direction;
			ReInit(grip, hipShooting);
		}

		public void ReInit(AIHumanoidWeaponGrip grip, bool hipShooting)
		{
			this.grip = grip;
			this.hipShooting = hipShooting;
		}

		public void ToIdle(IdlePoses pose, Action<IHumanoidIdleModel> onReady)
		{
			var mode = new HumanoidModel_Idle(this, pose);
			SwitchTo(mode, POSE_CHANGE_TIME, () => { if (onReady != null) onReady(mode); });
		}

		public void ToCovered(CoveredPoses pose, Action<IHumanoidCoveredModel> onReady)
		{
			var mode = new HumanoidModel_Covered(this, pose);
			SwitchTo(mode, POSE_CHANGE_TIME, () => { if (onReady != null) onReady(mode); });
		}

		public void ToShooting(ShootingPoses pose, Func<Vector3> targeter, Action<IHumanoidShootingModel> onReady)
		{
			var mode = new HumanoidModel_Shooting(this, pose, targeter);
			SwitchTo(mode, POSE_CHANGE_TIME, () => { if (onReady != null) onReady(mode); });
		}

		public void RelocateToIdle(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, IdlePoses idlePose,
			Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidIdleModel> onReady)
		{
			var motion = new HumanoidModel_Motion(this, motionPose, trajectory, finalDirection,
				() => ToIdle(idlePose, onReady));
			SwitchTo(motion, 0f, () => { if (onMotionStarted != null) onMotionStarted(motion); });
		}

		public void RelocateToCovered(MotionPoses motionPose, Vector3[] trajectory, Vector3 finalDirection, CoveredPoses coveredPose,
			Action<IHumanoidMotionModel> onMotionStarted, Action<IHumanoidCoveredModel> onReady)
		{
			var motion = new HumanoidModel_Motion(this, motionPose, trajectory, finalDirection,
				() => ToCovered(coveredPose, onReady));
			SwitchTo(motion, 0f, () => { if (onMotionStarted != null) onMotionStarted(motion); });
		}

		public void ToMotionShooting(Vector3[] trajectory, Func<Vector3> targeter,
			Action<IHumanoidMotionShootingModel> onMotionStarted, Action<IHumanoidShootingModel> onArrival)
		{
			var motion = new HumanoidModel_MotionShooting(this, trajectory, targeter,
				() => ToShooting(ShootingPoses.OpenSpaceStanding, targeter, onArrival));
			SwitchTo(motion, 0f, () => { if (onMotionStarted != null) onMotionStarted(motion); });
		}

		/// <summary>
		/// A flinch; it does not change the pose.
		/// </summary>
		public void Hit()
		{
			++hitCount;
		}

		public void Tick(float deltaTime)
		{
			if (CurrentMode != null)
				CurrentMode.Tick(deltaTime);
		}

		/// <summary>
		/// The new mode replaces the old one at once (cancelling whatever the old one was doing) and
		/// reports ready after the change time.
		/// </summary>
		void SwitchTo(HumanoidModelMode mode, float changeTime, Action onReady)
		{
			CurrentMode = mode;
			mode.Schedule(changeTime, onReady);
		}
	}

	/// <summary>
	/// A pose of the humanoid, with its own timed actions; they stop when the humanoid leaves it.
	/// </summary>
	public abstract class HumanoidModelMode
	{
		class Timed
		{
			public float timeLeft;
			public Action action;
		}

		readonly List<Timed> _timed = new List<Timed>();

		protected HumanoidModelMode(HumanoidModel model)
		{
			this.model = model;
		}

		protected HumanoidModel model { get; private set; }

		public bool isCurrent
		{
			get { return model.CurrentMode == this; }
		}

		internal void Schedule(float delay, Action action)
		{
			if (action != null)
				_timed.Add(new Timed { timeLeft = delay, action = action });
		}

		internal virtual void Tick(float deltaTime)
		{
			for (int i = 0; i < _timed.Count && isCurrent; )
			{
				var timed = _timed[i];
				timed.timeLeft -= deltaTime;
				if (timed.timeLeft <= 0f)
				{
					_timed.RemoveAt(i);
					timed.action();
				}
				else
				{
					++i;
				}
			}
		}
	}

	public class HumanoidModel_Idle : HumanoidModelMode, IHumanoidIdleModel
	{
		public HumanoidModel_Idle(HumanoidModel model, IdlePoses pose) : base(model)
		{
			this.pose = pose;
		}

		public IdlePoses pose { get; private set; }

		public Func<Vector3> lookAtTargeter { get; private set; }

		public void DoAction(IIdleActionDesc actionDesc, Action onComplete)
		{
			Schedule(actionDesc != null ? actionDesc.duration : HumanoidModel.ACTION_TIME, onComplete);
		}

		public void EnableLookAt(Func<Vector3> targeter)
		{
			lookAtTargeter = targeter;
		}

		public void DisableLookAt()
		{
			lookAtTargeter = null;
		}

		public void DoAlertWaving(Action onComplete)
		{
			Schedule(HumanoidModel.ACTION_TIME, onComplete);
		}
	}

	public class HumanoidModel_Covered : HumanoidModelMode, IHumanoidCoveredModel
	{
		public HumanoidModel_Covered(HumanoidModel model, CoveredPoses pose) : base(model)
		{
			this.pose = pose;
		}

		public CoveredPoses pose { get; private set; }

		public void DoReload(Action onComplete)
		{
			Schedule(HumanoidModel.ACTION_TIME, onComplete);
		}

		public void DoIdleAnim(Action onComplete)
		{
			Schedule(HumanoidModel.ACTION_TIME, onComplete);
		}

		/// <summary>
		/// The weapon changes hands half way through the animation.
		/// </summary>
		public void DoSwitchWeapon(Action onWeaponSwitched, Action onComplete)
		{
			Schedule(HumanoidModel.ACTION_TIME * 0.5f, onWeaponSwitched);
			Schedule(HumanoidModel.ACTION_TIME, onComplete);
		}
	}

	/// <summary>
	/// Standing or crouching with the weapon raised; while firing, onShot runs once per interval.
	/// </summary>
	public class HumanoidModel_Shooting : HumanoidModelMode, IHumanoidShootingModel
	{
		Func<Vector3> _targeter;
		Action _onShot;
		float _shotInterval;
		float _nextShot;

		public HumanoidModel_Shooting(HumanoidModel model, ShootingPoses pose, Func<Vector3> targeter) : base(model)
		{
			this.pose = pose;
			_targeter = targeter;
		}

		public ShootingPoses pose { get; private set; }

		public bool isFiring { get; private set; }

		public Func<Vector3> rootRotationTargeter
		{
			set { _targeter = value; }
		}

		public void StartFiring(float shotInterval, Action onShot)
		{
			_shotInterval = Mathf.Max(shotInterval, 0.01f);
			_onShot = onShot;
			_nextShot = 0f;
			isFiring = true;
		}

		public void StartIdle()
		{
			isFiring = false;
			_onShot = null;
		}

		public void DoReload(float duration, Action onComplete)
		{
			StartIdle();
			Schedule(duration, onComplete);
		}

		internal override void Tick(float deltaTime)
		{
			FaceTarget();
			base.Tick(deltaTime);

			if (!isFiring || !isCurrent)
				return;

			_nextShot -= deltaTime;
			while (isFiring && isCurrent && _nextShot <= 0f)
			{
				_nextShot += _shotInterval;
				if (_onShot != null)
					_onShot();
			}
		}

		void FaceTarget()
		{
			if (_targeter == null)
				return;

			Vector3 toTarget = _targeter() - model.position;
			toTarget.y = 0f;
			if (toTarget.sqrMagnitude > 0f)
				model.transform.forward = toTarget.normalized;
		}
	}

	/// <summary>
	/// Walking or running through the trajectory points; onArrived runs at the last point.
	/// </summary>
	public class HumanoidModel_Motion : HumanoidModelMode, IHumanoidMotionModel
	{
		readonly Vector3[] _trajectory;
		readonly Vector3 _finalDirection;
		readonly float _speed;
		Action _onArrived;
		int _nextPoint;

		public HumanoidModel_Motion(HumanoidModel model, MotionPoses pose, Vector3[] trajectory, Vector3 finalDirection, Action onArrived)
			: base(model)
		{
			this.pose = pose;
			_trajectory = trajectory ?? new Vector3[0];
			_finalDirection = finalDirection;
			_speed = pose == MotionPoses.Run ? HumanoidModel.RUN_SPEED : HumanoidModel.WALK_SPEED;
			_onArrived = onArrived;
		}

		public MotionPoses pose { get; private set; }

		internal override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
			if (!isCurrent || _onArrived == null)
				return;

			if (HumanoidMotion.MoveAlong(model.transform, _trajectory, ref _nextPoint, _speed * deltaTime))
			{
				if (_finalDirection.sqrMagnitude > 0f)
					model.transform.forward = _finalDirection;
				var onArrived = _onArrived;
				_onArrived = null;
				onArrived();
			}
		}
	}

	/// <summary>
	/// Walking through the trajectory while facing and shooting at the target.
	/// </summary>
	public class HumanoidModel_MotionShooting : HumanoidModelMode, IHumanoidMotionShootingModel
	{
		readonly Vector3[] _trajectory;
		readonly Func<Vector3> _targeter;
		Action _onArrived;
		Action _onShot;
		float _shotInterval;
		float _nextShot;
		int _nextPoint;

		public HumanoidModel_MotionShooting(HumanoidModel model, Vector3[] trajectory, Func<Vector3> targeter, Action onArrived)
			: base(model)
		{
			_trajectory = trajectory ?? new Vector3[0];
			_targeter = targeter;
			_onArrived = onArrived;
		}

		public bool isFiring { get; private set; }

		public void StartFiring(float shotInterval, Action onShot)
		{
			_shotInterval = Mathf.Max(shotInterval, 0.01f);
			_onShot = onShot;
			_nextShot = 0f;
			isFiring = true;
		}

		public void StartIdle()
		{
			isFiring = false;
			_onShot = null;
		}

		internal override void Tick(float deltaTime)
		{
			base.Tick(deltaTime);
			if (!isCurrent)
				return;

			if (isFiring)
			{
				_nextShot -= deltaTime;
				while (isFiring && isCurrent && _nextShot <= 0f)
				{
					_nextShot += _shotInterval;
					if (_onShot != null)
						_onShot();
				}
			}

			if (isCurrent && _onArrived != null
				&& HumanoidMotion.MoveAlong(model.transform, _trajectory, ref _nextPoint, HumanoidModel.WALK_SPEED * deltaTime))
			{
				var onArrived = _onArrived;
				_onArrived = null;
				onArrived();
			}
		}
	}

	static class HumanoidMotion
	{
		/// <summary>
		/// Moves the transform up to distance along the points from nextPoint on; true once the last
		/// point is reached.
		/// </summary>
		public static bool MoveAlong(Transform transform, Vector3[] points, ref int nextPoint, float distance)
		{
			while (nextPoint < points.Length)
			{
				Vector3 toPoint = points[nextPoint] - transform.position;
				float length = toPoint.magnitude;
				if (length > distance)
				{
					Vector3 step = toPoint / length;
					transform.position += step * distance;
					step.y = 0f;
					if (step.sqrMagnitude > 0f)
						transform.forward = step.normalized;
					return false;
				}

				transform.position = points[nextPoint];
				distance -= length;
				++nextPoint;
			}
			return true;
		}
	}
}
