/*
 * Send captures a PlayerWeaponRef and a WeaponUpgradeRef, and SendAll's callback passes both,
 * weapon first, to OnWeaponUpgradeBought on the subscriber cast to ISubscriber.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageWeaponUpgradeBought : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnWeaponUpgradeBought(PlayerWeaponRef weaponRef, WeaponUpgradeRef upgrade);
		}

		public void Send(PlayerWeaponRef weaponRef, WeaponUpgradeRef upgrade)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnWeaponUpgradeBought(weaponRef, upgrade); });
		}
	}
}
