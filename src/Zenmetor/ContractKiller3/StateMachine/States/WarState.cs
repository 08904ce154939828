/*
 * Drives an AI unit's combat behaviour as a parent state over six substate handles. The intro and
 * undefined-situation handles get fixed implementations at construction. The other four start
 * empty and receive a fresh implementation through SetImplementation whenever a selector picks
 * them. Events raised by substates trigger selector methods that return the next handle, and
 * OnEvent keeps a shared counters object up to date so the selectors can choose between staying,
 * shooting and relocating. Shooting and relocation are gated by tickets taken from
 * me.ticketSystem.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.States;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
class WarState: BaseState {
	public WarState(IAIControllable me):base(me)
	{
	}

	/// <summary>
	/// Returns the intro handle as the initial state; passing null creates handles whose
	/// implementation is set later.
	/// </summary>
	public override IStateHandle ConstructStatesAndReturnInitial (Func<IStateImplementation, IStateHandle> statesCreator)
	{
		_introState                 = statesCreator(new War_Intro(me));
		_relocateToFiringPointsState = statesCreator(null);
		_hidingLoopState            = statesCreator(null);
		_openSpaceLoopState         = statesCreator(null);
		_shootingSequenceState      = statesCreator(null);
		_undefinedSituationState    = statesCreator(new War_UndefinedSituation(me));	

		return _introState;
	}	

	/// <summary>
	/// Each transition pairs an event type and a state handle with the selector that returns the
	/// next handle.
	/// </summary>
	public override IEnumerable<ITransition> ConstructTransitions ()
	{		
		yield return new Transition<ReadyForWarAction>(_hidingLoopState   , SelectWarActionBehaviour);
		yield return new Transition<ReadyForWarAction>(_openSpaceLoopState, SelectWarActionBehaviour);

		yield return new Transition<ShootingSequenceFinished>(_shootingSequenceState, SelectBehaviourAfterShooting);	
		yield return new Transition<SniperReadyToShoot>(_shootingSequenceState, VerifySniperTarget);

		yield return new Transition<WarStateIntroFinished>(_introState, SelectInitialRelocation);	

		yield return new Transition<FirePointWithCoverReached>(_relocateToFiringPointsState, SelectBehaviourOnCoveredNodeAfterArrival);
		yield return new Transition<FirePointOpenSpaceReached>(_relocateToFiringPointsState, SelectBehaviourOnOpenSpaceNodeAfterArrival);

		yield return new Transition<HateUndefinedSituation>(_undefinedSituationState, SelectInitialRelocation);
	}

	/// <summary>
	/// Updates the counters after the base handling: damage records the health left, a finished
	/// shooting sequence counts a session, and arriving at either kind of fire point starts a new
	/// node.
	/// </summary>
	public override void OnEvent (object triggeredEvent)
	{
		base.OnEvent (triggeredEvent);

		if (triggeredEvent is TookDamage) {
			counters.hpPortionLeft = (triggeredEvent as TookDamage).hpPortionLeft;
			counters.nodeHadDamage = true;
		}

		if (triggeredEvent is ShootingSequenceFinished) {
			counters.nodeShootingSessions++;
		}

		if (triggeredEvent is FirePointOpenSpaceReached || triggeredEvent is FirePointWithCoverReached) {
			counters.NewNode();
		}
	}

	/// <summary>
	/// Sniper and rocketeer units get their own sequences, which ignore the pose; other behaviour
	/// types use the generic sequence with the chosen pose.
	/// </summary>
	private IStateImplementation NewShootingSequence(ITicket ticket, ShootingPoses shootingPose)
	{

		if(me.settings.behaviour_type == AIBehaviourType.sniper) 
        {
            return new War_SniperShootingSequence(me, ticket);
		}else if (me.settings.behaviour_type == AIBehaviourType.rocketeer)
        {
            return new War_RocketeerShootingSequence(me, ticket);
		}else {
            return new War_ShootingSequence(me, ticket, shootingPose);
		}	
	}		

	/// <summary>
	/// Fails for a null node, a node that is not an EnemyFiringNode or one with no supported poses,
	/// leaving selectedPose as the caller set it; otherwise picks a supported pose uniformly.
	/// </summary>
	private bool SelectNewShootingPose(UnitNode node, ref ShootingPoses selectedPose)
	{
		if(  node == null 
			|| !(node is EnemyFiringNode))
		{
			return false;		
		}

		ShootingPoses[] supportedPoses = (node as EnemyFiringNode).ShootingPosesSupported;

		if(supportedPoses == null || supportedPoses.Length == 0)			
		{
			return false;		
		}

		selectedPose = supportedPoses[UnityEngine.Random.Range(0, supportedPoses.Length)];
		
		return true;
	}

	/// <summary>
	/// Allows open-space nodes; with no eligible node it falls back to the undefined-situation
	/// handle.
	/// </summary>
	private IStateHandle SelectInitialRelocation(object message)
	{
		IStateHandle selectedState = _undefinedSituationState;
		EnemyFiringNode node = null;
		if(TryGettingFiringNodeForRelocation(ref node, true)) 
        {
			selectedState = _relocateToFiringPointsState.SetImplementation(new War_RelocateToFiringPoints(me, node));
		}

		return selectedState;
	}

	/// <summary>
	/// Returns null unless the protagonist's node reports it can shoot from this unit's zone, a 50%
	/// roll passes, a pose is found and a ticket is granted.
	/// </summary>
	private IStateHandle SelectWarActionBehaviour(ReadyForWarAction message)
	{
		IStateHandle selectedState = null;
        PlayerNode protagonistNode = GameplayController.PlayerController.Protagonist.travelingBehaviour.CurrentNode as PlayerNode;

		//
		// try shooting
		//
        if (selectedState == null)
        {
		    if(  protagonistNode.CanShootFrom(me.placingBehaviour.CurrentNode.Zone)
		        && UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
		    {
				ShootingPoses pose = ShootingPoses.OpenSpaceCrouch;
				if(SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref pose)) 
                {
                    float boostDelay = me.settings.covered_state_max_delay_before_action_attempts;
                    float boostTime = 2*boostDelay;                    
			        // Priority grows with inactivity past the delay: with a 2 s delay, 2 s idle
			        // gives 0, 4 s gives 0.5 and 6 s or more gives 1, which shortens the pool's
			        // global cooldown.
			        float ticketPriority = Mathf.Clamp01((message.inactivityTime - boostDelay)/boostTime);

                    ITicket ticket = null;
                    // Covered and open-space nodes draw from separate pools with different limits.
                    if(me.placingBehaviour.CurrentNode.isCover)
                    {
                        ticket = me.ticketSystem.coveredShootingTickets.GetTicket(ticketPriority);
                    }
                    else
                    {
                        ticket = me.ticketSystem.openSpaceShootingTickets.GetTicket(ticketPriority);
                    }

                    if(ticket != null) 
					{
						selectedState = _shootingSequenceState.SetImplementation(NewShootingSequence(ticket, pose));
					}
				}
		    }
        }

		return selectedState;
	}

	/// <summary>
	/// Idle only on the first node reached with no shooting there yet, since relocationsCount
	/// counts every arrival.
	/// </summary>
	private IStateHandle SelectBehaviourOnCoveredNodeAfterArrival(FirePointWithCoverReached message)
	{
		bool isIdle = (counters.relocationsCount <= 1 && counters.nodeShootingSessions == 0);
		return _hidingLoopState.SetImplementation(new War_HidingLoop(me, message.coverPoseTaken, isIdle));				
	}

	/// <summary>
	/// Falls back to the undefined-situation handle when the current node offers no shooting pose.
	/// </summary>
	private IStateHandle SelectBehaviourOnOpenSpaceNodeAfterArrival(object message)
	{
		IStateHandle selectedState = _undefinedSituationState;
		ShootingPoses newRandomPose = ShootingPoses.OpenSpaceCrouch;
		if(SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref newRandomPose)) {
			selectedState = _openSpaceLoopState.SetImplementation(new War_OpenSpaceLoop(me, newRandomPose));
		}

		return selectedState;
	}

    /// <summary>
    /// Runs on SniperReadyToShoot: if the protagonist is still covering, it skips ahead to the
    /// post-shooting choice.
    /// </summary>
    private IStateHandle VerifySniperTarget(object message)
    {
        if (GameplayController.PlayerController.Protagonist.IsCovering) 
        {
            return SelectBehaviourAfterShooting(message);
        }

        return null; // do nothing if protagonist already uncovered himself            
    }

	/// <summary>
	/// Eligible nodes share this unit's zone and frontline and are unoccupied; unless open space is
	/// allowed, they must also give cover. The current node is excluded and one of the rest is
	/// picked uniformly.
	/// </summary>
	private bool TryGettingFiringNodeForRelocation(ref EnemyFiringNode relocationNode, bool canUseOpenSpaceNodes) 
    {
		int myZone = me.placingBehaviour.CurrentNode.Zone;
		int myFrontline = me.placingBehaviour.CurrentNode.Frontline;

		System.Predicate<UnitNode> eligibilityPredicate = (n) => {
			return n is EnemyFiringNode 
				&& n.Zone == myZone 
				&& n.Frontline == myFrontline 
				&& (canUseOpenSpaceNodes || n.isCover)
				&& (!(n is IOccupiedNode)
				|| !(n as IOccupiedNode).IsOccupied)
				;
		};

		List<UnitNode> nodesList = me.nodes.GetAllNodes().FindAll(eligibilityPredicate);
        
        if(me.placingBehaviour.CurrentNode != null) {
            nodesList.Remove(me.placingBehaviour.CurrentNode); // no reason to relocate on the same node
        }
		
		if(nodesList.Count == 0) {
			return false;
		}

		relocationNode = nodesList[UnityEngine.Random.Range(0, nodesList.Count)] as EnemyFiringNode;
		return true;
	}

	/// <summary>
	/// Relocates when the unit took damage on this node and is below the health threshold, or when
	/// both its time on the node and its session count are enough. Otherwise it stays in a hiding
	/// or open-space loop, or falls back to the undefined situation.
	/// </summary>
	private IStateHandle SelectBehaviourAfterShooting(object message)
	{
		// first make a decision about whether we want to relocate on next firePoint
		bool needToRelocateAsap = (counters.nodeHadDamage && counters.hpPortionLeft < me.settings.hp_portion_left_when_start_want_to_relocate_asap);
		bool nodeStandTimeAllowsRelocation = (UnityEngine.Time.time - counters.nodeArrivalTimestamp >= me.settings.min_time_on_node_before_relocation_allowed);
		// Integer Random.Range excludes its upper bound, so with min 2 and max 4 this yields 1, 2
		// or 3.
		int minTargetSessionsCount = 
			+ UnityEngine.Random.Range(me.settings.min_shooting_sessions_before_relocation_desired, me.settings.max_shooting_sessions_before_relocation_desired + 1)
			- 1;
		
		bool shootingSessionsEnoughForRelocation = (counters.nodeShootingSessions >= minTargetSessionsCount); 
		
		if(me.settings.allow_relocation) 			
        {
			if(needToRelocateAsap 
				|| (nodeStandTimeAllowsRelocation == true && shootingSessionsEnoughForRelocation == true)) 
			{
				EnemyFiringNode node = null;
				// Relocation after shooting considers cover nodes only; with tickets enabled and
				// none granted, the unit stays on its node.
				if(TryGettingFiringNodeForRelocation(ref node, false))
				{
                    if(me.settings.use_relocation_tickets) 
                    {
                        ITicket ticket = me.ticketSystem.relocationTickets.GetTicket();
                        if(ticket != null) 
                        {
						    return _relocateToFiringPointsState.SetImplementation(new War_RelocateToFiringPoints(me, node, ticket));					
                        }
                    }
                    else
                    {
                        return _relocateToFiringPointsState.SetImplementation(new War_RelocateToFiringPoints(me, node));
                    }
				}
			}
		}

		// no need to relocate if you can't do it at the moment
		if(me.placingBehaviour.CurrentNode.isCover) {
			return _hidingLoopState.SetImplementation(new War_HidingLoop(me, false));	
		}
		
		ShootingPoses newRandomPose = ShootingPoses.OpenSpaceCrouch;
		if(SelectNewShootingPose(me.placingBehaviour.CurrentNode, ref newRandomPose)) {
			return _openSpaceLoopState.SetImplementation(new War_OpenSpaceLoop(me, newRandomPose));
		}
		
		return _undefinedSituationState;
	}

	/// <summary>
	/// One counters object lives for the whole war state and persists across substate changes.
	/// </summary>
	WarStateCounters counters = new WarStateCounters();

	IStateHandle _introState;
	IStateHandle _relocateToFiringPointsState;
	IStateHandle _hidingLoopState;
	IStateHandle _openSpaceLoopState;
	IStateHandle _shootingSequenceState;
	IStateHandle _undefinedSituationState;
}
}
