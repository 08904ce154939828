/*
 * Send passes SendAll a callback that casts the subscriber with as and calls
 * OnBriefingSidePanelHided, with no arguments.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBriefingSidePanelHided : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBriefingSidePanelHided();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBriefingSidePanelHided(); });
		}
	}
}
