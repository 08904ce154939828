/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnOverrideChanged without arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageOverrideChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnOverrideChanged();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnOverrideChanged(); });
		}
	}
}
