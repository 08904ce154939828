/*
 * Send has SendAll run a callback that calls OnClanChanged on the subscriber after an as-cast to
 * ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageClanChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClanChanged();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnClanChanged(); });
		}
	}
}
