/*
 * Send captures an ISupportDroneWeapon, and SendAll's callback passes it to
 * OnSupportDroneWeaponShooting on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageSupportDroneWeaponShooting : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSupportDroneWeaponShooting(ISupportDroneWeapon weapon);
		}

		public void Send(ISupportDroneWeapon weapon)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnSupportDroneWeaponShooting(weapon); });
		}
	}
}
