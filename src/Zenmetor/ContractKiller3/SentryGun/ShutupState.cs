using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// Stops sentry gun from actually shooting, makes it visual .. sort of scripted sequence.
	/// </summary>
	class ShutupState : StateMachine.IStateImplementation
	{
		private ISentryGunModel _model;

		public ShutupState(ISentryGunModel model)
		{
			_model = model;
		}

		/// <summary>
		/// Going idle with no coroutine or weapon call means no shots while this state is active.
		/// It has no exits in either machine.
		/// </summary>
		public void Activate()
		{
			_model.StartIdle();
		}

		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
