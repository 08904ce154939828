using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// The character's animator seen as the game uses it: an action number that the base layer
	/// reacts to, watches on animator parameters that fire once when the parameter is raised, and
	/// events for the tags of the base-layer states that start and end.
	/// </summary>
	public class AnimationBehaviour : Zenmetor.Actor.Actor.UpdatableBehaviour
	{
		static readonly int ACTION_PARAM_ID = Animator.StringToHash("action");

		const string RIGHT_HAND_NAME = "Bip01 R Hand";
		const string SPINE_NAME = "Bip01 Spine";

		/// <summary>
		/// Gets the tag hash of a base-layer state that was entered.
		/// </summary>
		public event Action<int> baseLayerTransitionTagEventStart;

		/// <summary>
		/// Gets the tag hash of a base-layer state that was left.
		/// </summary>
		public event Action<int> baseLayerTransitionTagEventEnd;

		readonly Dictionary<int, Action> _parameterWatches = new Dictionary<int, Action>();
		int _currentTag;

		public Animator animator { get; private set; }

		public Transform rightHandTransform { get; private set; }

		public Transform spineTransform { get; private set; }

		public int BaseLayerAction
		{
			get { return animator.GetInteger(ACTION_PARAM_ID); }
			set { animator.SetInteger(ACTION_PARAM_ID, value); }
		}

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);

			animator = actor.GetComponentInChildren<Animator>();
			if (animator == null)
				animator = actor.gameObject.AddComponent<Animator>();

			// Characters without the named bones hold items on their root.
			rightHandTransform = Utils.FindChildTransform(actor.transform, RIGHT_HAND_NAME) ?? actor.transform;
			spineTransform = Utils.FindChildTransform(actor.transform, SPINE_NAME) ?? actor.transform;

			_currentTag = animator.GetCurrentAnimatorStateInfo(0).tagHash;
			AddToUpdateQue();
		}

		public override void Cleanup()
		{
			_parameterWatches.Clear();
			baseLayerTransitionTagEventStart = null;
			baseLayerTransitionTagEventEnd = null;
			base.Cleanup();
		}

		/// <summary>
		/// onRaised runs once, the first frame the parameter is set (a bool or trigger that is on,
		/// or a float above one half); a new watch on the same parameter replaces the old one.
		/// </summary>
		public void AddParameterWatch(int parameterId, Action onRaised)
		{
			_parameterWatches[parameterId] = onRaised;
		}

		public void StopParameterWatch(int parameterId)
		{
			_parameterWatches.Remove(parameterId);
		}

		public override void Update()
		{
			CheckTransitions();
			CheckParameterWatches();
		}

		void CheckTransitions()
		{
			int tag = animator.GetCurrentAnimatorStateInfo(0).tagHash;
			if (tag == _currentTag)
				return;

			int previous = _currentTag;
			_currentTag = tag;

			if (baseLayerTransitionTagEventEnd != null)
				baseLayerTransitionTagEventEnd(previous);
			if (baseLayerTransitionTagEventStart != null)
				baseLayerTransitionTagEventStart(tag);
		}

		void CheckParameterWatches()
		{
			if (_parameterWatches.Count == 0)
				return;

			var raised = new List<int>();
			foreach (var watch in _parameterWatches)
			{
				if (animator.GetBool(watch.Key) || animator.GetFloat(watch.Key) > 0.5f)
					raised.Add(watch.Key);
			}

			foreach (int id in raised)
			{
				Action onRaised;
				if (_parameterWatches.TryGetValue(id, out onRaised))
				{
					_parameterWatches.Remove(id);
					if (onRaised != null)
						onRaised();
				}
			}
		}
	}

	public interface ICharacterAnimation
	{
		AnimationBehaviour animationBehaviour { get; }
	}
}
