/*
 * Send captures the ViewType, and SendAll's callback passes it to OnViewChangeStarted on the
 * subscriber after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageViewChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeStarted(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnViewChangeStarted(viewType); });
		}
	}
}
