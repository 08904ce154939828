/*
 * Send captures the Unit, and SendAll's callback passes it to OnUnitAlertStateActivated on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageUnitAlertStateActivated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitAlertStateActivated(Unit unit);
		}

		public void Send(Unit unit)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitAlertStateActivated(unit); });
		}
	}
}
