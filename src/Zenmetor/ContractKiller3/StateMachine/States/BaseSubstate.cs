namespace Zenmetor.ContractKiller3.StateMachine.States
{
    /// <summary>
    /// Base of the leaf states of an AI unit (those without an inner machine). The subclass
    /// implements Activate and Deactivate; events are ignored unless it overrides OnEvent.
    /// </summary>
    public abstract class BaseSubstate : IDebugInfo
    {
        protected BaseSubstate(IAIControllable me)
        {
            this.me = me;
        }

        public virtual void OnEvent(object triggeredEvent)
        {
        }

        protected IAIControllable me { get; private set; }

        public virtual string DebugInfo
        {
            get { return GetType().Name; }
        }
    }
}
