/*
 * Send gives SendAll a callback that calls OnUnitWarStateActivated on the subscriber cast to
 * ISubscriber; no Unit is passed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageUnitWarStateActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitWarStateActivated();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitWarStateActivated(); });
		}
	}
}
