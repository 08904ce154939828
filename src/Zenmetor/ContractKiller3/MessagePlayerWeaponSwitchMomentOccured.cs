/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnPlayerWeaponSwitchMomentOccured; unlike the change-started message, no weapon is passed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerWeaponSwitchMomentOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerWeaponSwitchMomentOccured();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerWeaponSwitchMomentOccured(); });
		}
	}
}
