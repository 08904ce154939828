/*
 * Send takes the same four arguments as MessageUnitDamaged: Unit, IWeapon, DamageDescription and
 * Hitable. SendAll's callback passes them in order to OnUnitReadyToDie on the subscriber cast to
 * ISubscriber.
 */
using Zenmetor.Destructible;

namespace Zenmetor.ContractKiller3
{
	public class MessageUnitReadyToDie : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitReadyToDie(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable);
		}

		public void Send(Unit unit, IWeapon weapon, DamageDescription damage, Hitable hitable)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitReadyToDie(unit, weapon, damage, hitable); });
		}
	}
}
