/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls OnSupplyChanged
 * without arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageSupplyChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSupplyChanged();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnSupplyChanged(); });
		}
	}
}
