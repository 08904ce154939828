using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 004: completes when an enemy is killed with the knife.
	/// </summary>
	public class TutorialStep_Mission_004_KillWithKnife1 : TutorialStep_InMission
		, MessageUnitDied.ISubscriber
	{
		public TutorialStep_Mission_004_KillWithKnife1()
			: base("LID_TUT_KILL_WITH_KNIFE")
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			if (weapon is KnifeWeapon)
				Done();
		}
	}
}
