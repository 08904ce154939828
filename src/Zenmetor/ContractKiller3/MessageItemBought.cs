/*
 * Send captures the item id and the currency id, and SendAll's callback passes both, item first,
 * to OnItemBought on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageItemBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnItemBought(string itemId, string currencyId);
		}

		public void Send(string itemId, string currencyId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnItemBought(itemId, currencyId); });
		}
	}
}
