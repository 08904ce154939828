/*
 * Send captures the ViewType, and SendAll's callback passes it to OnViewChangeFinished on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageViewChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnViewChangeFinished(ViewType viewType);
		}

		public void Send(ViewType viewType)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnViewChangeFinished(viewType); });
		}
	}
}
