/*
 * Send gives SendAll a callback that casts the subscriber to ISubscriber and calls
 * OnClearAfterCutscene with no arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageClearAfterCutscene : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnClearAfterCutscene();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnClearAfterCutscene(); });
		}
	}
}
