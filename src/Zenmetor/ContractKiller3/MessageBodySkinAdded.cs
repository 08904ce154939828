/*
 * Announces an added body skin by item id: Send passes the id to OnBodySkinAdded of each current
 * subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBodySkinAdded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBodySkinAdded(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBodySkinAdded(itemId); });
		}
	}
}
