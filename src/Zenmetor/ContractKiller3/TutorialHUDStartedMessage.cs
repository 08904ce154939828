/*
 * Hands a TutorialHUD to subscribers through SendAll, so their OnTutorialHUDStarted can reach that
 * HUD directly.
 */
namespace Zenmetor.ContractKiller3
{
	public class TutorialHUDStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTutorialHUDStarted(TutorialHUD thud);
		}

		public void Send(TutorialHUD thud)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTutorialHUDStarted(thud); });
		}
	}
}
