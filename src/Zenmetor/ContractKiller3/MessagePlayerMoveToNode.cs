/*
 * Send captures the PlayerNode, and SendAll's callback passes it to OnPlayerMoveToNode on the
 * subscriber after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerMoveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerMoveToNode(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerMoveToNode(node); });
		}
	}
}
