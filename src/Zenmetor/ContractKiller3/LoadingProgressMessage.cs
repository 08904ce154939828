/*
 * Broadcasts a ProgressData snapshot, which may be a pack or message subclass, to each
 * subscriber's OnLoadingProgress.
 */
namespace Zenmetor.ContractKiller3
{
	public class LoadingProgressMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLoadingProgress(ProgressData data);
		}

		public void Send(ProgressData data)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnLoadingProgress(data); });
		}
	}
}
