/*
 * Peace behaviour loops between processing the current node and walking to the next one.
 * PeaceNodeProcessed from the process substate asks SelectNextNode for a target, and
 * PeaceNodeArrival returns the unit to processing.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Utility;
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    class PeaceState : BaseState
    {
        private IStateHandle _processState;
        private IStateHandle _moveState;

        public PeaceState(IAIControllable me) : base(me)
        {}

        public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator)
        {
            _processState = statesCreator(new Peace_ProcessNode(me));
            _moveState = statesCreator(new Peace_ToNextNode(me));

            // this techs skip processing node if it has flag DoNotProcessAfterSpawn
            if (me.placingBehaviour.CurrentNode != null)
            {
                PeaceNodeProcessing pnp = me.placingBehaviour.CurrentNode.GetComponent<PeaceNodeProcessing>();
                if (pnp != null && pnp.DoNotProcessAfterSpawn)
                {
                    return SelectNextNode(null) ?? _processState;
                }
            }

            return _processState;
        }

        public override IEnumerable<ITransition> ConstructTransitions()
        {
           yield return  new Transition<PeaceNodeProcessed>(_processState, SelectNextNode);
           yield return new Transition<PeaceNodeArrival>(_moveState, _processState);
        }

        /// <summary>
        /// Expects CurrentNode to be set. It returns the move handle when the node has at least one
        /// link, and null when Links is null or empty.
        /// </summary>
        public IStateHandle SelectNextNode(object message)
        {
            if (me.placingBehaviour.CurrentNode.Links != null && me.placingBehaviour.CurrentNode.Links.Count>0)
                return _moveState;
            
            return null;
        }
    }
}
