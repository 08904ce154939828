/*
 * On activation starts the idle animation and sound, then at once passes the UnitMoved event
 * instance to this state's OnEvent.
 */
namespace Zenmetor.ContractKiller3.SupportDrone
{    
	public class IdleState :  SupportDroneState
	{
		public IdleState(ISupportDroneControllable me) : base(me)
		{
		}

		public override void Activate()
		{
			_me.model.StartIdle();

			_me.soundModel.StartIdle();
		 		OnEvent(StateMachine.BaseEvent<SupportDroneEvents.UnitMoved>.Instance);
		}

		public override void Deactivate()
		{
		}
	}
}
