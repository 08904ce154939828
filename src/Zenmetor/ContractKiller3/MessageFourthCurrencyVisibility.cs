/*
 * Send captures the visible flag, and SendAll's callback passes it to
 * OnFourthCurrencyVisibilityChanged on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageFourthCurrencyVisibility : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnFourthCurrencyVisibilityChanged(bool visible);
		}

		public void Send(bool visible)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnFourthCurrencyVisibilityChanged(visible); });
		}
	}
}
