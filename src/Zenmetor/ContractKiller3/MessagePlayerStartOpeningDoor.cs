/*
 * Send captures the PlayerNode, and SendAll's callback passes it to OnPlayerStartOpeningDoor on
 * the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerStartOpeningDoor : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerStartOpeningDoor(PlayerNode node);
		}

		public void Send(PlayerNode node)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerStartOpeningDoor(node); });
		}
	}
}
