/*
 * Send captures the target PlayerNode, and SendAll's callback passes it to
 * OnPlayerNodeChangeStarted on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerNodeChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerNodeChangeStarted(PlayerNode targetNode);
		}

		public void Send(PlayerNode targetNode)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerNodeChangeStarted(targetNode); });
		}
	}
}
