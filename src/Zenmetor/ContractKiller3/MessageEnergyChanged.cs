/*
 * Send captures an int amount, and SendAll's callback passes it to OnEnergyChanged on the
 * subscriber after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEnergyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyChanged(int amount);
		}

		public void Send(int amount)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnEnergyChanged(amount); });
		}
	}
}
