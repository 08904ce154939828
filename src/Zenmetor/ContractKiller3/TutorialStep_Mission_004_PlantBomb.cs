namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 004: completes when the player has planted the bomb.
	/// </summary>
	public class TutorialStep_Mission_004_PlantBomb : TutorialStep_InMission
		, MessageBombPlanted.ISubscriber
	{
		public TutorialStep_Mission_004_PlantBomb()
			: base("LID_TUT_PLANT_BOMB", TutorialElements.ItemType.BombButton, UIWidget.Pivot.Top)
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessageBombPlanted>().Subscribe(this);
		}

		public void OnBombPlanted()
		{
			Done();
		}
	}
}
