/*
 * Send captures the target PlayerNode, and SendAll's callback passes it to
 * OnPlayerNodeChangeFinished on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeFinished(PlayerNode targetNode);
		}

		public void Send(PlayerNode targetNode)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerNodeChangeFinished(targetNode); });
		}
	}
}
