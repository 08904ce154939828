/*
 * Calls OnTutorialHUDDestroyed on subscribers through SendAll; the message carries no data beyond
 * the call itself.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialHUDDestroyedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDDestroyed();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTutorialHUDDestroyed(); });
		}
	}
}
