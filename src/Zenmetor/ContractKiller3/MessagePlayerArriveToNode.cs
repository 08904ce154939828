/*
 * Send captures the PlayerNode, and SendAll's callback passes it to OnPlayerArriveToNode on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerArriveToNode : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerArriveToNode(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerArriveToNode(node); });
		}
	}
}
