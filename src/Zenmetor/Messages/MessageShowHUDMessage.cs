/*
 * Broadcasts a HUD message: Send passes the GUIMessage.Message to each subscriber that SendAll
 * reaches, through this class's ISubscriber.
 */
using Zenmetor.ContractKiller3;

namespace Zenmetor.Messages
{
	public class MessageShowHUDMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShowHUDMessage(GUIMessage.Message message);
		}

		public void Send(GUIMessage.Message message)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnShowHUDMessage(message); });
		}
	}
}
