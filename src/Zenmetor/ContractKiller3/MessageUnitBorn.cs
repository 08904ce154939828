/*
 * Send captures the Unit and an isWarState flag, and SendAll's callback passes both to OnUnitBorn
 * on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageUnitBorn : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitBorn(Unit unit, bool isWarState);
		}

		public void Send(Unit unit, bool isWarState)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitBorn(unit, isWarState); });
		}
	}
}
