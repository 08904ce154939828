/*
 * Send captures the controlled flag, and SendAll's callback passes it to OnPlayerControllCamera on
 * the subscriber cast to ISubscriber, so true and false share one message.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessagePlayerControllCamera : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnPlayerControllCamera(bool controlled);
		}

		public void Send(bool controlled)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnPlayerControllCamera(controlled); });
		}
	}
}
