/*
 * Send gives SendAll a callback that calls OnCheckPointTriggered on the subscriber cast to
 * ISubscriber, with no payload.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageCheckPointTriggered : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnCheckPointTriggered();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnCheckPointTriggered(); });
		}
	}
}
