/*
 * Send captures the PlayerWeapon, and SendAll's callback passes it to OnPlayerWeaponChangeStarted
 * on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponChangeStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponChangeStarted(PlayerWeapon weapon);
		}

		public void Send(PlayerWeapon weapon)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerWeaponChangeStarted(weapon); });
		}
	}
}
