/*
 * Send has the base class's SendAll run a callback that casts a subscriber to this ISubscriber and
 * calls OnZenmetorOnConnected.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageZenmetorOnConnected : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnZenmetorOnConnected();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnZenmetorOnConnected(); });
		}
	}
}
