namespace Zenmetor.ContractKiller3.SentryGun
{
	/// <summary>
	/// Terminal state: the barrels stop and the turret plays its death.
	/// </summary>
	class DeathState : StateMachine.IStateImplementation
	{
		private ISentryGunModel _model;
		private ISentryGunSoundModel _soundModel;

		public DeathState(ISentryGunModel model, ISentryGunSoundModel soundModel)
		{
			_model = model;
			_soundModel = soundModel;
		}

		public void Activate()
		{
			_soundModel.StopSteadySpin();
			_soundModel.SpinDown();
			_model.StartDeath();
		}

		public void Deactivate()
		{
		}

		public void OnEvent(object triggeredEvent)
		{
		}
	}
}
