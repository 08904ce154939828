/*
 * Send captures the Weapon, and SendAll's callback passes it to OnShotOccured on the subscriber
 * cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShotOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShotOccured(Weapon weapon);
		}

		public void Send(Weapon weapon)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnShotOccured(weapon); });
		}
	}
}
