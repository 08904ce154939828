/*
 * Quiet state: activation puts the unit's model into a standing idle pose, and deactivation does
 * nothing.
 */
using Zenmetor.ContractKiller3.Utility;
using Zenmetor.ContractKiller3.AI.Humanoid;


namespace Zenmetor.ContractKiller3.StateMachine.States
{
    class ShutUpState : BaseSubstate, IStateImplementation
    {
        public ShutUpState(IAIControllable me) : base(me)
        {}

        public void Activate()
        {
            me.model.ToIdle(IdlePoses.Standing, null);
        }

        public void Deactivate()
        {}
    }
}
