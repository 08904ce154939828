namespace Zenmetor.ContractKiller3.SupportDrone
{
	/// <summary>
	/// Base of the support drone's states: each works on the drone it is given.
	/// </summary>
	public abstract class SupportDroneState : StateMachine.IStateImplementation
	{
		protected ISupportDroneControllable _me;

		protected SupportDroneState(ISupportDroneControllable me)
		{
			_me = me;
		}

		public abstract void Activate();

		public abstract void Deactivate();

		public virtual void OnEvent(object triggeredEvent)
		{
		}
	}
}
