/*
 * Notifies subscribers through OnGameplayLoaded; LevelLoader waits for this and the player message
 * before finishing.
 */
namespace Zenmetor.ContractKiller3
{
	public class GameplayLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayLoaded();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnGameplayLoaded(); });
		}
	}
}
