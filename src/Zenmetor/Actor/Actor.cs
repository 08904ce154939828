using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// A character or object of the level built from behaviours: plain objects that the actor owns.
	/// A behaviour that needs the frame puts itself in the actor's update queue; the actor updates the
	/// queue in its own Update, in the order the behaviours joined it.
	/// </summary>
	public class Actor : MonoBehaviour, ICoroutineRunner
	{
		/// <summary>
		/// A part of an actor. Init binds it to the actor, Cleanup lets it go.
		/// </summary>
		public abstract class Behaviour
		{
			public Actor actor { get; private set; }

			public bool isInitialized { get; private set; }

			public virtual void Init(Actor actor)
			{
				this.actor = actor;
				isInitialized = true;
			}

			public virtual void Cleanup()
			{
				isInitialized = false;
				actor = null;
			}
		}

		/// <summary>
		/// A behaviour that gets Update calls while it is in the actor's update queue.
		/// </summary>
		public abstract class UpdatableBehaviour : Behaviour
		{
			public virtual void Update()
			{
			}

			protected void AddToUpdateQue()
			{
				if (actor != null)
					actor.AddToUpdateQueue(this);
			}

			protected void RemoveFromUpdateQue()
			{
				if (actor != null)
					actor.RemoveFromUpdateQueue(this);
			}

			public override void Cleanup()
			{
				RemoveFromUpdateQue();
				base.Cleanup();
			}
		}

		readonly List<UpdatableBehaviour> _updateQueue = new List<UpdatableBehaviour>();
		readonly List<UpdatableBehaviour> _updating = new List<UpdatableBehaviour>();

		/// <summary>
		/// The point others aim at.
		/// </summary>
		public virtual Vector3 aimPoint
		{
			get { return transform.position; }
		}

		protected virtual void Awake()
		{
		}

		/// <summary>
		/// Updates the queued behaviours. A behaviour that leaves the queue during the pass is not
		/// updated any more in it; one that joins is updated from the next frame.
		/// </summary>
		protected virtual void Update()
		{
			_updating.Clear();
			_updating.AddRange(_updateQueue);
			foreach (var behaviour in _updating)
			{
				if (_updateQueue.Contains(behaviour))
					behaviour.Update();
			}
			_updating.Clear();
		}

		void AddToUpdateQueue(UpdatableBehaviour behaviour)
		{
			if (!_updateQueue.Contains(behaviour))
				_updateQueue.Add(behaviour);
		}

		void RemoveFromUpdateQueue(UpdatableBehaviour behaviour)
		{
			_updateQueue.Remove(behaviour);
		}
	}
}
