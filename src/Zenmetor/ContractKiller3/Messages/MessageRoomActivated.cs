/*
 * Send has the base SendAll run a callback that casts a subscriber to this ISubscriber and passes
 * it room through OnRoomActivated.
 */
namespace Zenmetor.ContractKiller3.Messages
{
	public class MessageRoomActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRoomActivated(Room room);
		}

		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnRoomActivated(room); });
		}
	}
}
