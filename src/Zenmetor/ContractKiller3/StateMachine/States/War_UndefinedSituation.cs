/*
 * Keeps a unit busy when no fire point fits by cycling between a standing shooting pose and
 * standing idle, each held for 2–5 s. After each cycle it looks for any unoccupied firing node in
 * the unit's zone and frontline. Once one exists, it re-places the unit on its current node and
 * raises HateUndefinedSituation, which WarState answers with a new relocation choice.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	public class War_UndefinedSituation: BaseSubstate, IStateImplementation {
		public War_UndefinedSituation(IAIControllable me):base(me)
		{
		}

		public void Activate ()	
		{
			me.runner.StartCoroutine (ProcessingCoroutine ());		
		}

		/// <summary>
		/// Stops every coroutine on the runner, which ends the loop.
		/// </summary>
		public void Deactivate () {
			me.runner.StopAllCoroutines ();		
		}

		private IEnumerator ProcessingCoroutine()
		{

			while (true) {
				// Locals are reset on each pass so the 0.5 s polling waits for this pass's pose
				// callback.
				IHumanoidShootingModel shootingModel = null;
				IHumanoidIdleModel idleModel = null;

				me.model.ToShooting (ShootingPoses.OpenSpaceStanding, 
					me.protagonistTargeter,
					(readyModel) => {
						shootingModel = readyModel;
					});				

				while (shootingModel == null) {
					yield return new WaitForSeconds (0.5f);				
				}

				yield return new WaitForSeconds (UnityEngine.Random.Range (2.0f, 5.0f));

				me.model.ToIdle (IdlePoses.Standing,
					(m) => {
						idleModel = m;
					});				

				while (idleModel == null) {
					yield return new WaitForSeconds (0.5f);				
				}
				
				yield return new WaitForSeconds (UnityEngine.Random.Range (2.0f, 5.0f));

				// check relocation point possibility and relocate
				if (TryGettingFiringNodeForRelocation()) {
					me.placingBehaviour.PlaceOnNode (me.placingBehaviour.CurrentNode);
					me.messaging.TriggerEvent (HateUndefinedSituation.Instance);
					yield break;
				}
			}
		}

		/// <summary>
		/// Unlike WarState's search, this accepts open-space nodes and does not exclude the current
		/// node.
		/// </summary>
		private bool TryGettingFiringNodeForRelocation() 
        {
			int myZone = me.placingBehaviour.CurrentNode.Zone;
			int myFrontline = me.placingBehaviour.CurrentNode.Frontline;

			System.Predicate<UnitNode> eligibilityPredicate = (n) => {
				return n is EnemyFiringNode 
					&& n.Zone == myZone 
					&& n.Frontline == myFrontline 
					&& (!(n is IOccupiedNode)
					|| !(n as IOccupiedNode).IsOccupied)
					;
			};

			UnitNode node = me.nodes.GetAllNodes().Find(eligibilityPredicate);
			return (node != null);	
		}
	}
}
