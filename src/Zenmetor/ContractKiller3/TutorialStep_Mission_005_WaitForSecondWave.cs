namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 005: the player fights the first wave alone; completes when the next wave's first
	/// enemy appears.
	/// </summary>
	public class TutorialStep_Mission_005_WaitForSecondWave : TutorialStep_KillAll
		, MessageUnitBorn.ISubscriber
	{
		private bool _firstWaveKilled;

		public TutorialStep_Mission_005_WaitForSecondWave()
			: base(null)
		{
		}

		protected override void OnStart()
		{
			_firstWaveKilled = false;
			base.OnStart();
		}

		protected override void SubscribeToAction()
		{
			base.SubscribeToAction();
			GameMessenger.Get<MessageUnitBorn>().Subscribe(this);
		}

		protected override void RoomWasCleared()
		{
			_firstWaveKilled = true;
		}

		public void OnUnitBorn(Unit unit, bool isWarState)
		{
			if (_firstWaveKilled && !(unit is PlayerUnit))
				Done();
		}
	}
}
