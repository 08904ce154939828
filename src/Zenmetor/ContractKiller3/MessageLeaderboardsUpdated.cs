/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnLeaderboardsUpdated with no arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageLeaderboardsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLeaderboardsUpdated();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnLeaderboardsUpdated(); });
		}
	}
}
