/*
 * Signals an alerting shout with no data: Send calls OnAlertingShout on each current subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAllertingShout : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAlertingShout();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnAlertingShout(); });
		}
	}
}
