/*
 * On activation hides the drone model, and deactivation does nothing.
 */
namespace Zenmetor.ContractKiller3.SupportDrone
{
	public class ShutupState : SupportDroneState
	{
		public ShutupState(ISupportDroneControllable me) : base(me)
		{
		}

		public override void Activate()
		{
			_me.model.Hide();
		}

		public override void Deactivate()
		{
		}
	}
}
