using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.Events;

namespace Zenmetor.ContractKiller3.StateMachine.States
{
	/// <summary>
	/// The unit goes to war: everyone is told, and once it has turned to the player it picks its
	/// first firing point.
	/// </summary>
	public class War_Intro : BaseSubstate, IStateImplementation
	{
		bool _active;

		public War_Intro(IAIControllable me) : base(me)
		{
		}

		public void Activate()
		{
			_active = true;
			GameMessenger.Get<MessageUnitWarStateActivated>().Send();

			me.model.ToIdle(IdlePoses.AlertedForward, idle =>
			{
				if (!_active)
					return;

				idle.EnableLookAt(me.protagonistLookAtTargeter);
				me.messaging.TriggerEvent(WarStateIntroFinished.Instance);
			});
		}

		public void Deactivate()
		{
			_active = false;
		}
	}
}
