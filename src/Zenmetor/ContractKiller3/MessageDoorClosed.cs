/*
 * Send captures the Room and gives SendAll a callback that casts the subscriber to ISubscriber and
 * calls OnDoorClosed with it.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageDoorClosed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorClosed(Room room);
		}

		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnDoorClosed(room); });
		}
	}
}
