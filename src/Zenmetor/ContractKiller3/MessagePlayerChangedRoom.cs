/*
 * Send captures the new Room, and SendAll's callback passes it to OnPlayerChangedRoom on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerChangedRoom : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerChangedRoom(Room newRoom);
		}

		public void Send(Room newRoom)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerChangedRoom(newRoom); });
		}
	}
}
