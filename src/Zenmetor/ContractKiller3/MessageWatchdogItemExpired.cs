/*
 * Send captures the item id, and SendAll's callback passes it to OnWatchdogItemExpired on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageWatchdogItemExpired : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWatchdogItemExpired(string itemId);
		}

		public void Send(string itemId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnWatchdogItemExpired(itemId); });
		}
	}
}
