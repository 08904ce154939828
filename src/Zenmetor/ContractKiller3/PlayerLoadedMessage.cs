/*
 * Notifies subscribers that the player has loaded; LevelLoader needs this and the gameplay message
 * to finish.
 */
namespace Zenmetor.ContractKiller3
{
	public class PlayerLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerLoaded();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerLoaded(); });
		}
	}
}
