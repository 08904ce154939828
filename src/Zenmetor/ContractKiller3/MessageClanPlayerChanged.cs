/*
 * Send captures playerId in a callback for SendAll, which casts the subscriber to ISubscriber and
 * calls OnClanPlayerChanged with it.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageClanPlayerChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanPlayerChanged(string playerId);
		}

		public void Send(string playerId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnClanPlayerChanged(playerId); });
		}
	}
}
