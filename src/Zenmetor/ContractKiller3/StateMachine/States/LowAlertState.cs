/*
 * Low-alert behaviour. An intro substate runs first, then on ReadyToSelectAlertVariant
 * SelectAlertVariant picks either a reaction substate or a no-processing substate.
 */
using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Utility;
using UnityEngine;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
    class LowAlertState : BaseState
    {
        private IStateHandle _introState;
        private IStateHandle _noprocessingState;
        private IStateHandle _reactionState;

        public LowAlertState(IAIControllable me) : base(me)
        {}

        public override IStateHandle ConstructStatesAndReturnInitial(Func<IStateImplementation, IStateHandle> statesCreator)
        {
            _introState = statesCreator(new Alert_Intro(me));
            _noprocessingState = statesCreator(new Alert_NoProcessing(me));
            _reactionState = statesCreator(new AlertLow_Reaction(me));
            return _introState;
        }

        public override IEnumerable<ITransition> ConstructTransitions()
        {
            yield return new Transition<ReadyToSelectAlertVariant>(_introState, SelectAlertVariant);
        }

        /// <summary>
        /// Without allow_shooting_when_alerted, the unit never reacts. Otherwise the roll is
        /// compared with low_alert_reaction_probabiility: with 0.25, a roll of 0.1 picks the
        /// reaction and 0.6 picks no processing. A setting of 0 or below never reacts, and one
        /// above 1 always does.
        /// </summary>
        IStateHandle SelectAlertVariant(object message)
        {
            if(!me.settings.allow_shooting_when_alerted)
                return _noprocessingState;
            bool shoot = UnityEngine.Random.Range(0f,1f) < me.settings.low_alert_reaction_probabiility;

            return shoot ? _reactionState : _noprocessingState;
        }
    }
}
