/*
 * Send captures the Unit, IWeapon and Hitable, with no DamageDescription, and SendAll's callback
 * passes them in that order to OnUnitDied on the subscriber cast to ISubscriber.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class MessageUnitDied : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitDied(Unit unit, IWeapon weapon, Hitable hitable);
		}

		public void Send(Unit unit, IWeapon weapon, Hitable hitable)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitDied(unit, weapon, hitable); });
		}
	}
}
