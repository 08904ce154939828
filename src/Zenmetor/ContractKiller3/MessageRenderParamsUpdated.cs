namespace Zenmetor.ContractKiller3
{
	public class MessageRenderParamsUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRenderParamsUpdated();
		}

		public void Send(Room room)
		{
			// Subscribers are only told that the parameters changed, not for which room.
			// Each subscriber must implement ISubscriber, or the call throws.
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnRenderParamsUpdated(); });
		}
	}
}
