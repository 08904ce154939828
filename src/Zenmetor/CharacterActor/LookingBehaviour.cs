using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Where the character looks. The orientation is kept here; the camera and the animation read
	/// it. RequireLooking puts the behaviour in the actor's update queue.
	/// </summary>
	public class LookingBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour, Zenmetor.Shapes.ILookingBehaviour
	{
		protected Quaternion _lookOrientation = Quaternion.identity;

		public bool isLookingRequired { get; private set; }

		public virtual Quaternion lookOrientation
		{
			get { return _lookOrientation; }
			set { _lookOrientation = value; }
		}

		public Vector3 lookDirection
		{
			get { return _lookOrientation * Vector3.forward; }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			_lookOrientation = actor.transform.rotation;
		}

		public override void Cleanup()
		{
			isLookingRequired = false;
			base.Cleanup();
		}

		public void RequireLooking()
		{
			isLookingRequired = true;
			AddToUpdateQue();
		}
	}
}
