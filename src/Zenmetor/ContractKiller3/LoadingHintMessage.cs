/*
 * Delivers a hint string to each subscriber's OnLoadingHint; an empty string makes LoadingHint
 * hide after a delay.
 */
namespace Zenmetor.ContractKiller3
{
	public class LoadingHintMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnLoadingHint(string message);
		}

		public void Send(string message)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnLoadingHint(message); });
		}
	}
}
