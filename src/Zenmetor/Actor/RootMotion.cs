using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// Moves an actor's root. On a trajectory the root walks the corners at the actor's move speed;
	/// a match-target curve brings it from where it is to the end of the trajectory in the curve's
	/// time, turning it to face the given forward. In the animation modes the animation moves the
	/// root (the engine's part); a fixed point holds it in place.
	/// </summary>
	public class RootMotion : Actor.UpdatableBehaviour, IRootMotion
	{
		enum XZMode
		{
			Animation,
			FixedPoint,
			Trajectory,
			Curve
		}

		readonly IMotionBehaviour _motion;
		XZMode _mode = XZMode.Animation;
		List<Vector3> _corners = new List<Vector3>();
		int _nextCorner;
		Action<bool> _onFinished;

		MatchTargetCurve _curve;
		Vector3 _curveStart;
		Vector3 _curveEnd;
		Quaternion _curveStartRotation;
		Quaternion _curveEndRotation;
		float _curveTime;

		public RootMotion(IMotionBehaviour motion)
		{
			_motion = motion;
		}

		public bool isYModePhysics { get; private set; }

		public override void Init(Actor actor)
		{
			base.Init(actor);
			AddToUpdateQue();
		}

		public void SetXZModeAnimation()
		{
			SetMode(XZMode.Animation);
		}

		public void SetXZModeFixedPoint(Vector3 position, Quaternion rotation)
		{
			SetMode(XZMode.FixedPoint);
			actor.transform.position = position;
			actor.transform.rotation = rotation;
		}

		public void SetXZModeTrajectory(Vector3[] corners, Action<bool> onFinished)
		{
			SetMode(XZMode.Trajectory);
			_corners = new List<Vector3>(corners);
			_nextCorner = 0;
			_onFinished = onFinished;
		}

		/// <summary>
		/// The end point is the end of the trajectory set before (where the root is when there is
		/// none).
		/// </summary>
		public void SetXZModeTrajectory(Action<bool> onFinished, Vector3 forward, MatchTargetCurve curve)
		{
			Vector3 end = _corners.Count > 0 ? _corners[_corners.Count - 1] : actor.transform.position;
			SetMode(XZMode.Curve);
			_onFinished = onFinished;
			_curve = curve;
			_curveStart = actor.transform.position;
			_curveEnd = end;
			_curveStartRotation = actor.transform.rotation;
			_curveEndRotation = forward.sqrMagnitude > 0f ? Quaternion.LookRotation(forward) : actor.transform.rotation;
			_curveTime = 0f;
		}

		public void SetYModeAnimation()
		{
			isYModePhysics = false;
		}

		public void SetYModePhysics()
		{
			isYModePhysics = true;
		}

		public float GetDistanceToTarget()
		{
			if (_mode == XZMode.Curve)
				return (_curveEnd - actor.transform.position).magnitude;
			if (_mode != XZMode.Trajectory)
				return 0f;

			float distance = 0f;
			Vector3 from = actor.transform.position;
			for (int i = _nextCorner; i < _corners.Count; ++i)
			{
				distance += (_corners[i] - from).magnitude;
				from = _corners[i];
			}
			return distance;
		}

		public override void Update()
		{
			if (_mode == XZMode.Trajectory)
				UpdateTrajectory();
			else if (_mode == XZMode.Curve)
				UpdateCurve();
		}

		/// <summary>
		/// A trajectory or curve still going is told it did not finish.
		/// </summary>
		void SetMode(XZMode mode)
		{
			var interrupted = _onFinished;
			_onFinished = null;
			_mode = mode;
			if (interrupted != null)
				interrupted(false);
		}

		void UpdateTrajectory()
		{
			float step = _motion.moveSpeed * Time.deltaTime;
			Transform root = actor.transform;
			while (_nextCorner < _corners.Count)
			{
				Vector3 toCorner = _corners[_nextCorner] - root.position;
				float length = toCorner.magnitude;
				if (length > step)
				{
					Vector3 direction = toCorner / length;
					root.position += direction * step;
					direction.y = 0f;
					if (direction.sqrMagnitude > 0f)
						root.rotation = Quaternion.LookRotation(direction);
					return;
				}
				root.position = _corners[_nextCorner];
				step -= length;
				++_nextCorner;
			}
			Finish();
		}

		void UpdateCurve()
		{
			float timeLength = _curve != null && _curve.timeLength > 0f ? _curve.timeLength : 0f;
			_curveTime += Time.deltaTime;
			float t = timeLength > 0f ? Mathf.Clamp01(_curveTime / timeLength) : 1f;
			float move = _curve != null && _curve.curveTransition != null ? _curve.curveTransition.Evaluate(t) : t;
			float turn = _curve != null && _curve.curveRotation != null ? _curve.curveRotation.Evaluate(t) : t;

			actor.transform.position = Vector3.Lerp(_curveStart, _curveEnd, move);
			actor.transform.rotation = Quaternion.Slerp(_curveStartRotation, _curveEndRotation, turn);
			if (t >= 1f)
				Finish();
		}

		void Finish()
		{
			var onFinished = _onFinished;
			_onFinished = null;
			_mode = XZMode.FixedPoint;
			if (onFinished != null)
				onFinished(true);
		}
	}

	/// <summary>
	/// How fast the actor moves over the ground.
	/// </summary>
	public class MotionBehaviour : IMotionBehaviour
	{
		public float moveSpeed { get; set; }
	}
}
