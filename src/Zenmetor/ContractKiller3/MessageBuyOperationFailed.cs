/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnBuyOperationFailed; no failure details are passed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBuyOperationFailed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBuyOperationFailed();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBuyOperationFailed(); });
		}
	}
}
