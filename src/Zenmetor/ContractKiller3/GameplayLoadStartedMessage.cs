/*
 * Broadcasts to subscribers that gameplay loading has begun, calling each one's
 * OnGameplayLoadStarted.
 */
namespace Zenmetor.ContractKiller3
{
	public class GameplayLoadStartedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayLoadStarted();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnGameplayLoadStarted(); });
		}
	}
}
