/*
 * High-alert behaviour. An intro substate runs first, and when ReadyToSelectAlertVariant arrives,
 * the inner machine jumps to a handle that SelectAlertVariant chooses at that moment.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Utility;
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    class HighAlertState : BaseState
    {
        private IStateHandle _introState;
        private IStateHandle _variant1State;
        private IStateHandle _variant2State;
        private IStateHandle _variantNoProcessing;

        public HighAlertState(IAIControllable me) : base(me)
        {}

        public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator)
        {
            _introState = statesCreator(new Alert_Intro(me));
            _variantNoProcessing = statesCreator(new Alert_NoProcessing(me));
            _variant1State = statesCreator(new AlertLow_Reaction(me));
            _variant2State = statesCreator(new AlertHigh_Var1(me));
            return _introState;
        }

        public override IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<ReadyToSelectAlertVariant>(_introState, SelectAlertVariant);
        }


        /// <summary>
        /// Units not allowed to shoot when alerted always get the no-processing variant. Otherwise
        /// one uniform roll in [0,1] decides: 0.42 is below 0.7 and picks _variant1State, which
        /// holds AlertLow_Reaction, while 0.85 picks AlertHigh_Var1. That gives roughly a 70/30
        /// split.
        /// </summary>
        IStateHandle SelectAlertVariant(object message)
        {
            if(!me.settings.allow_shooting_when_alerted)
                return _variantNoProcessing;

            return UnityEngine.Random.Range(0f,1f) < 0.7f ? _variant1State : _variant2State;
        }
    }
}
