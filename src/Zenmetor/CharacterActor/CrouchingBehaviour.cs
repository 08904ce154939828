/*
 * Tracks whether a character crouches and mirrors that into the animator's "crouch" bool. Init
 * takes the animator from the actor's AnimationBehaviour, so it has to run before SetCrouching.
 */
using UnityEngine;

namespace Zenmetor.CharacterActor
{
	/// <summary>
	/// Crouching of a character in cover: the "crouch" animator flag follows IsCrouching.
	/// </summary>
	public class CrouchingBehaviour : Zenmetor.Actor.Actor.Behaviour
	{
		static readonly int CROUCH_PARAM_ID = Animator.StringToHash("crouch");

		protected AnimationBehaviour _animationBehaviour;
		protected Animator _animator;

		public bool IsCrouching { get; private set; }

		public override void Init(Zenmetor.Actor.Actor actor)
		{
			base.Init(actor);
			// The actor has to implement ICharacterAnimation; with any other actor this cast gives
			// null and the lookup throws.
			_animationBehaviour = (actor as ICharacterAnimation).animationBehaviour;
			_animator = _animationBehaviour.animator;
		}

		public override void Cleanup()
		{
			_animationBehaviour = null;
			_animator = null;
			base.Cleanup();
		}

		public void SetCrouching(bool crouching)
		{
			// A request for the current state does nothing, so overrides of StartCrouching and
			// StopCrouching only run on a real change.
			if (crouching == IsCrouching)
				return;

			if (crouching)
				StartCrouching();
			else
				StopCrouching();
		}

		protected virtual void StartCrouching()
		{
			IsCrouching = true;
			_animator.SetBool(CROUCH_PARAM_ID, true);
		}

		protected virtual void StopCrouching()
		{
			IsCrouching = false;
			_animator.SetBool(CROUCH_PARAM_ID, false);
		}
	}
}
