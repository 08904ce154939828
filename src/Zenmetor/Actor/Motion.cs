using System;
using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// Moves the root of a character. The horizontal (XZ) part follows the animation, a fixed point,
	/// or a trajectory; the vertical part follows the animation or physics.
	/// </summary>
	public interface IRootMotion
	{
		void SetXZModeAnimation();

		void SetXZModeFixedPoint(Vector3 position, Quaternion rotation);

		/// <summary>
		/// Walks the corners in order; onFinished gets true when the last corner is reached and false
		/// when the trajectory is replaced before that.
		/// </summary>
		void SetXZModeTrajectory(Vector3[] corners, Action<bool> onFinished);

		/// <summary>
		/// Steers the root onto a node with a match-target curve, ending facing forward.
		/// </summary>
		void SetXZModeTrajectory(Action<bool> onFinished, Vector3 forward, MatchTargetCurve curve);

		void SetYModeAnimation();

		void SetYModePhysics();

		/// <summary>
		/// Length of the trajectory still to go; 0 when the root is not on a trajectory.
		/// </summary>
		float GetDistanceToTarget();
	}

	public interface IMotionBehaviour
	{
		float moveSpeed { get; set; }
	}

	public interface IActorMotion
	{
		IRootMotion rootMotion { get; }

		IMotionBehaviour motionBehaviour { get; }
	}

	public interface IActorWeapon
	{
		Zenmetor.UnityExtension.CharacterWeaponBehaviour weaponBehaviour { get; }
	}
}
