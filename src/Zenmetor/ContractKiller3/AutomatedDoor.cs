using UnityEngine;
using Zenmetor.ContractKiller3.Messages;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A door between two rooms. The player's door node is under it: when the player starts opening
	/// it, the door opens for its room; once the player is in another room it closes behind them.
	/// </summary>
	public class AutomatedDoor : MonoBehaviour, Message.ISubscriber,
		MessagePlayerStartOpeningDoor.ISubscriber, MessagePlayerChangedRoom.ISubscriber
	{
		Room _room;

		public bool IsOpened { get; private set; }

		/// <summary>
		/// The enter door of a room that has a room before it: that room's exit door is already
		/// there, so this one stays hidden.
		/// </summary>
		public bool IsStarted { get; private set; }

		public void SetParentRoom(Room room)
		{
			_room = room;
		}

		public void MarkAsStartedAndHide()
		{
			IsStarted = true;
			gameObject.SetActive(false);
		}

		void Awake()
		{
			GameMessenger.Get<MessagePlayerStartOpeningDoor>().Subscribe(this);
			GameMessenger.Get<MessagePlayerChangedRoom>().Subscribe(this);
		}

		void OnDestroy()
		{
			GameMessenger.Get<MessagePlayerStartOpeningDoor>().Unsubscribe(this);
			GameMessenger.Get<MessagePlayerChangedRoom>().Unsubscribe(this);
		}

		public void OnPlayerStartOpeningDoor(PlayerNode node)
		{
			if (IsOpened || node == null || !node.transform.IsChildOf(transform))
				return;

			IsOpened = true;
			GameMessenger.Get<MessageDoorOpened>().Send(_room);
		}

		public void OnPlayerChangedRoom(Room newRoom)
		{
			if (!IsOpened || newRoom == _room)
				return;

			IsOpened = false;
			GameMessenger.Get<MessageDoorClosed>().Send(newRoom);
		}
	}
}
