/*
 * On activation starts the model's death, stops the idle and move sounds and plays the death
 * sound; deactivation does nothing.
 */
namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class DeathState : SupportDroneState
	{
		public DeathState(ISupportDroneControllable me) : base(me)
		{
		}

		public override void Activate()
		{
			_me.model.StartDeath();
			
			_me.soundModel.StopIdle();
			_me.soundModel.StopMove();
			_me.soundModel.Die();
		}

		public override void Deactivate()
		{
		}
	}
}
