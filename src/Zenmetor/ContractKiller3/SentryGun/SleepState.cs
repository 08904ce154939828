/*
 * Sleep state: entering puts the model to sleep, and leaving activates the turret's sound model,
 * so its sounds start only once it is woken.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.SentryGun
{
	class SleepState : StateMachine.IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;

		public SleepState(ISentryGunModel model, ISentryGunSoundModel soundModel)
		{
			_model = model;
			_soundModel = soundModel;
		}

		public void Activate()
		{
			_model.StartSleep();
		}

		public void Deactivate()
		{
			_soundModel.Activate();
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
