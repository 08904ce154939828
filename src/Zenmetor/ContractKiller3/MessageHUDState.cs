/*
 * Send captures a HUDState, and SendAll's callback passes it to OnHUDStateChanged on the
 * subscriber after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageHUDState : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnHUDStateChanged(HUDState state);
		}

		public void Send(HUDState state)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnHUDStateChanged(state); });
		}
	}
}
