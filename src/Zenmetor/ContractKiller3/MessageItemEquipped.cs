/*
 * Send captures the item id, and SendAll's callback passes it to OnItemEquipped on the subscriber
 * after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageItemEquipped : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemEquipped(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnItemEquipped(itemId); });
		}
	}
}
