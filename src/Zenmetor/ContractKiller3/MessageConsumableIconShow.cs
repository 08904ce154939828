/*
 * Hands a slot number and a consumable type to each current subscriber's OnConsumableIconShow, in
 * the order they subscribed, through Message.SendAll.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class MessageConsumableIconShow : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnConsumableIconShow(int slot, CountableItemType consumable);
		}

		/// <summary>
		/// The slot is not checked here.
		/// </summary>
		public void Send(int slot, CountableItemType consumable)
		{
			// Each subscriber must implement ISubscriber, or the call throws.
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnConsumableIconShow(slot, consumable); });
		}
	}
}
