/*
 * Send captures an id string and a long amount, and SendAll's callback passes both, in that order,
 * to OnCountableAmountChanged on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageCountableAmountChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCountableAmountChanged(string id, long amount);
		}

		public void Send(string id, long amount)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnCountableAmountChanged(id, amount); });
		}
	}
}
