/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnExplosionOccured; no explosion data is passed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageExplosionOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExplosionOccured();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnExplosionOccured(); });
		}
	}
}
