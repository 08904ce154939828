/*
 * Send gives SendAll a callback that calls OnIAPPurchaised on the subscriber cast to ISubscriber,
 * with no product details.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageIAPPurchaised : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnIAPPurchaised();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnIAPPurchaised(); });
		}
	}
}
