/*
 * Send captures the slot number, and SendAll's callback casts the subscriber to ISubscriber and
 * calls OnConsumableIconHide with it.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageConsumableIconHide : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconHide(int slot);
		}

		public void Send(int slot)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnConsumableIconHide(slot); });
		}
	}
}
