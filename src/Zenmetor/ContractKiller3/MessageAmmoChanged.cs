/*
 * Reports a player weapon's new ammo and capacity: Send passes all three to OnAmmoChanged of each
 * current subscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageAmmoChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnAmmoChanged(PlayerWeapon weapon, int ammo, int ammoCapacity);
		}

		public void Send(PlayerWeapon weapon, int ammo, int ammoCapacity)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnAmmoChanged(weapon, ammo, ammoCapacity); });
		}
	}
}
