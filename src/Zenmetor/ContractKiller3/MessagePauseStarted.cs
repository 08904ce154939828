/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls OnPauseStarted
 * with no arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePauseStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseStarted();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPauseStarted(); });
		}
	}
}
