/*
 * Send passes SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnBombPlantingStarted; no data goes with it.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBombPlantingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlantingStarted();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBombPlantingStarted(); });
		}
	}
}
