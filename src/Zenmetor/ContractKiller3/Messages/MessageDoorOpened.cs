/*
 * Send has the base SendAll run a callback that casts a subscriber to this ISubscriber and passes
 * it room through OnDoorOpened.
 */
namespace Zenmetor.ContractKiller3.Messages
{
	public class MessageDoorOpened : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnDoorOpened(Room room);
		}

		public void Send(Room room)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnDoorOpened(room); });
		}
	}
}
