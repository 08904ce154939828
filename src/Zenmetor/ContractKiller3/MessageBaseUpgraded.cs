/*
 * Signals a base upgrade with no data: Send calls OnBaseUpgraded on each current subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBaseUpgraded : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBaseUpgraded();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBaseUpgraded(); });
		}
	}
}
