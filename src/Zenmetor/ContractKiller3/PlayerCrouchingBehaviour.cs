/*
 * Adds handling for shooting from cover to the base crouching behaviour. Stopping crouching sets
 * the fire-position action and the isnt_shooting trigger. When the stand-to-shooting transition
 * ends the trigger is reset, which IsStandOnShooting reports as standing to shoot. When
 * crouch_idle ends the trigger is set again.
 */
using UnityEngine;
using Zenmetor.CharacterActor;
using Zenmetor.Destructible;
using Zenmetor.ContractKiller3;
using Zenmetor.Actor;
using Zenmetor.Shapes;

namespace Zenmetor.ContractKiller3
{
public class PlayerCrouchingBehaviour : CrouchingBehaviour
{
	public override void Init(Actor.Actor actor)
	{
		// Guarded so a second Init neither initialises the base again nor adds the tag handler
		// twice.
		if (false == isInitialized) 
		{
			base.Init(actor);
			_rootMotion = (actor as IActorMotion).rootMotion;
			_animationBehaviour.baseLayerTransitionTagEventEnd += CheckBaseLayerTransitionTag;
			_animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
		}
	}
	
	public override void Cleanup()
	{
		_animationBehaviour.baseLayerTransitionTagEventEnd -= CheckBaseLayerTransitionTag;
		_rootMotion = null;
		base.Cleanup();
	}
	
	protected override void StartCrouching()
	{
		base.StartCrouching();
		_animationBehaviour.BaseLayerAction = 0;
	}
	
	protected override void StopCrouching()
	{
		base.StopCrouching();
		// Action 500 moves the animator to the fire position, and the trigger marks the player as
		// not yet shooting.
		_animationBehaviour.BaseLayerAction = FIRE_POSITION_ACTION_ID;
		_rootMotion.SetXZModeAnimation();
		_animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
	}
	
	private void CheckBaseLayerTransitionTag(int tagID)
	{
		if (tagID == FINISH_TRANSITION_TO_SHOOTING)
			_animator.ResetTrigger(ISNT_SHOOTING_TRIGGER_ID);
		else if (tagID == UNCOVERED_TRANSITION_AFTER_SHOOTING)
			_rootMotion.SetXZModeAnimation();
		else if (tagID == END_COVERED_TRANSITION_AFTER_SHOOTING)
			_animator.SetTrigger(ISNT_SHOOTING_TRIGGER_ID);
	}
	
	private static int UNCOVERED_TRANSITION_AFTER_SHOOTING = Animator.StringToHash("uncovered_after_shooting_pose");
	private static int END_COVERED_TRANSITION_AFTER_SHOOTING = Animator.StringToHash("crouch_idle");
	private static int FINISH_TRANSITION_TO_SHOOTING = Animator.StringToHash("finish_stand_to_shooting_pose");
	private static int ISNT_SHOOTING_TRIGGER_ID = Animator.StringToHash("isnt_shooting");
	private const int FIRE_POSITION_ACTION_ID = 500;
	
	private IRootMotion _rootMotion;
	
	public bool IsStandOnShooting
	{
		// True while the isnt_shooting trigger is not set, that is, after the stand-to-shooting
		// transition has reset it.
		get { return false == _animator.GetBool(ISNT_SHOOTING_TRIGGER_ID); }
	}
}

}
