/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls OnPauseFinished
 * with no arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePauseFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPauseFinished();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPauseFinished(); });
		}
	}
}
