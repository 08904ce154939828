/*
 * Substate whose Activate and Deactivate do nothing; it shows only the base class and interface
 * that a substate implements.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	public class _TemplateSubstate: BaseSubstate, IStateImplementation {
		public _TemplateSubstate(IAIControllable me):base(me)
		{
		}

		public void Activate ()	
		{
		}

		public void Deactivate () {
		}


	}
}
