/*
 * Plays the player's exit from a cover node and reports when that phase ends. StartLeaveNode
 * chooses an animator action: a jump over cover or over a cliff when the link jumps, otherwise a
 * forward, left or right exit. It also watches the startFindTrajectory parameter. The phase ends
 * through that watch or when the animator starts the "motion" transition, whichever comes first,
 * and the finish callback then runs once. During a jump the actor's colliders are disabled and its
 * rigidbody made kinematic; both are restored when gravity flying starts or the phase ends.
 */
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3;
using Zenmetor.Actor;
using Zenmetor.Shapes;

namespace Zenmetor.Actor
{
public class PlayerLeaveNodeBehaviour : Actor.UpdatableBehaviour
{
	#region ANIMATOR_STATES
	private static int START_RUNNING_FROM_COVER_TRANSITION_ID = Animator.StringToHash("leaving");
	private static int START_JUMP_FROM_COVER_TRANSITION_ID = Animator.StringToHash("jump");
	private static int END_RUNNING_FROM_COVER_TRANSITION_ID = Animator.StringToHash("motion");

	private static int START_FIND_TRAJECTORY_PARAM_ID = Animator.StringToHash("startFindTrajectory");
	private static int START_GRAVITY_FLYING_PARAM_ID = Animator.StringToHash("start_gravity_flying");
	#endregion

	#region PLAYER_LEAVE_NODE_BEHAVIOUR
	/// <summary>
	/// Height in world units by which the player must be above the target node for a jump to use
	/// the cliff action.
	/// </summary>
	private const float MIN_CLIFF_HEIGHT = 1f;

	/// <summary>
	/// Values written to BaseLayerAction to choose the exit animation; 0 clears the action.
	/// </summary>
	private const int JUMP_OVER_COVER_ACTION_ID = 50;
	private const int JUMP_OVER_CLIFF_ACTION_ID = 51;
	private const int EXIT_FROM_COVER_LEFT_ACTION_ID = 52;
	private const int EXIT_FROM_COVER_FORWARD_ACTION_ID = 53;
	private const int EXIT_FROM_COVER_RIGHT_ACTION_ID = 54;

	/// <summary>
	/// True from the start of a leave from a cover node until EndLeavingCoverPhase runs; it guards
	/// that method so it completes only once.
	/// </summary>
	public bool leavingInProgress { get; private set; }
	#endregion

	#region UPDATABLE_BEHAVIOUR_OVERRIDED
	public override void Init(Actor actor)
	{
		base.Init(actor);
		// The actor must implement ICharacterAnimation, IActorMotion and IActorLooking; otherwise
		// the as casts yield null and these lines throw.
		_animationBeh = (actor as ICharacterAnimation).animationBehaviour;
		// Subscribed for the behaviour's lifetime and removed in Cleanup.
		_animationBeh.baseLayerTransitionTagEventStart += OnTransitionStarted;
		_rootMotion = (actor as IActorMotion).rootMotion;
		_lookingBehaviour = (actor as IActorLooking).lookingBehaviour;
	}

	public override void Cleanup()
	{
		_animationBeh.baseLayerTransitionTagEventStart -= OnTransitionStarted;
		_animationBeh = null;
		_rootMotion = null;
		base.Cleanup();
	}
	#endregion

	#region LEAVE_BEHAVIOUR
	public void StartLeaveNode(PlayerNode current, PlayerNode target, System.Action onFinished, PlayerNodeLink transitionalLink)
	{
		_onFinished = onFinished;
		// While the player is leaving, animation root motion drives both the XZ plane and the Y
		// axis.
		_rootMotion.SetXZModeAnimation();
		_rootMotion.SetYModeAnimation();
		
		// There is no exit animation when there is no current node or when leaving a door node, so
		// the callback runs at once.
		if (current == null || current.IsDoorNode)
		{
			SafeCallFinishedDelegate();
		}
		else
		{
			// A null link means no jump.
			_jump = (transitionalLink != null) ? transitionalLink.jumpOver : false;
			leavingInProgress = true;
			_animationBeh.AddParameterWatch(START_FIND_TRAJECTORY_PARAM_ID, EndLeavingCoverPhase);
			if (_jump)
			{
				// Colliders and physics are restored as soon as gravity flying begins, while the
				// jump is still in the air.
				_animationBeh.AddParameterWatch(START_GRAVITY_FLYING_PARAM_ID, () => { PrepareComponentsForJump(false); });
				
				var playerPosition = actor.transform.position;
				// Example: a player at y = 5 and a target at y = 3.5 differ by 1.5, which is more
				// than 1, so the cliff jump is chosen; a difference of 0.8 chooses the cover jump.
				if (playerPosition.y - target.transform.position.y > MIN_CLIFF_HEIGHT)
				{
					_animationBeh.BaseLayerAction = JUMP_OVER_CLIFF_ACTION_ID;
				}
				else
				{
					_animationBeh.BaseLayerAction = JUMP_OVER_COVER_ACTION_ID;
				}
			}
			else
			{
				// Any other side value leaves BaseLayerAction unchanged.
				switch (transitionalLink.leavingSide)
				{
					case PlayerNodeLink.LeavingSideEnum.Forward : _animationBeh.BaseLayerAction = EXIT_FROM_COVER_FORWARD_ACTION_ID; break;
					case PlayerNodeLink.LeavingSideEnum.Left: _animationBeh.BaseLayerAction = EXIT_FROM_COVER_LEFT_ACTION_ID; break;
					case PlayerNodeLink.LeavingSideEnum.Right: _animationBeh.BaseLayerAction = EXIT_FROM_COVER_RIGHT_ACTION_ID; break;
				}
			}
		}
	}

	private void OnTransitionStarted(int transitionID)
	{
		// The jump transition switches the colliders off and makes the rigidbody kinematic for the
		// flight.
		if (transitionID == START_JUMP_FROM_COVER_TRANSITION_ID)
		{
			_rootMotion.SetXZModeAnimation();
			PrepareComponentsForJump(true);
		}
		else if (transitionID == END_RUNNING_FROM_COVER_TRANSITION_ID)
		{
			EndLeavingCoverPhase();
		}
		else if (transitionID == START_RUNNING_FROM_COVER_TRANSITION_ID)
		{
			_rootMotion.SetXZModeAnimation();
		}
	}

	private void EndLeavingCoverPhase()
	{
		// Both the parameter watch and the motion transition can call this method; the flag makes
		// the later call do nothing.
		if (leavingInProgress)
		{
			leavingInProgress = false;
			if (_jump)
				PrepareComponentsForJump(false);

			// The look orientation takes the animator's root rotation, so the player keeps facing
			// the way the exit animation ended.
			_lookingBehaviour.lookOrientation = _animationBeh.animator.rootRotation;
			_animationBeh.BaseLayerAction = 0;
			SafeCallFinishedDelegate();
			_animationBeh.StopParameterWatch(START_FIND_TRAJECTORY_PARAM_ID);
		}
	}
		
	private void PrepareComponentsForJump(bool jumping)
	{
		// Colliders are gathered once, on first use, so colliders added to the hierarchy later are
		// not toggled.
		if (_playerColliders == null)
		{
			_playerColliders = actor.gameObject.GetComponentsInChildren<Collider>();
		}

		foreach (var col in _playerColliders)
		{
			col.enabled = !jumping;
		}

		actor.rigidbody.isKinematic = jumping;
	}

	private void SafeCallFinishedDelegate()
	{
		if (_onFinished != null)
		{
			// The field is cleared before the call, so the callback runs at most once, and a new
			// callback set by a leave started from inside it is kept.
			var del = _onFinished;
			_onFinished = null;
			del();
		}
	}
	#endregion

	#region FIELDS
	private Zenmetor.CharacterActor.AnimationBehaviour _animationBeh;
	private IRootMotion _rootMotion;
	private ILookingBehaviour _lookingBehaviour;

	private System.Action _onFinished;
	private Collider[] _playerColliders;

	private bool _jump;
	#endregion
}
}
