/*
 * Announces that a level is ready; LevelLoader sends it after the loading screen reports
 * completion.
 */
namespace Zenmetor.ContractKiller3
{
	public class LevelLoadedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLevelLoaded();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnLevelLoaded(); });
		}
	}
}
