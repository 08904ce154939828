namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Mission 002: completes when the player has gone on to the next room.
	/// </summary>
	public class TutorialStep_Mission02RoomChanged : TutorialStep_InMission
		, MessagePlayerChangedRoom.ISubscriber
	{
		public TutorialStep_Mission02RoomChanged()
			: base("LID_TUT_GO_TO_NEXT_ROOM")
		{
		}

		protected override void SubscribeToAction()
		{
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		public void OnPlayerChangedRoom(Room newRoom)
		{
			Done();
		}
	}
}
