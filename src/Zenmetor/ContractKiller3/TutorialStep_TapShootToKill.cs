using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Zoomed in: the fire button shoots. Completes when the player has killed an enemy.
	/// </summary>
	public class TutorialStep_TapShootToKill : TutorialStep_InMission
		, MessageUnitDied.ISubscriber
	{
		public TutorialStep_TapShootToKill()
			: base("LID_TUT_TAP_SHOOT_TO_KILL", TutorialElements.ItemType.ZoomButton, UIWidget.Pivot.TopLeft)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageUnitDied>().Subscribe(this);
		}

		public void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable)
		{
			if (!(unit is PlayerUnit))
				Done();
		}
	}
}
