/*
 * Send captures the item id, and SendAll's callback passes it to OnTrapAdded on the subscriber
 * after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageTrapAdded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTrapAdded(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTrapAdded(itemId); });
		}
	}
}
