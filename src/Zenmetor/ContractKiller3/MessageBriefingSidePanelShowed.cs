/*
 * Send captures the panel in a callback for SendAll, which casts the subscriber to ISubscriber and
 * hands that panel to OnBriefingSidePanelShowed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBriefingSidePanelShowed : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBriefingSidePanelShowed(CampaignScreenSidePanel panel);
		}

		public void Send(CampaignScreenSidePanel panel)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBriefingSidePanelShowed(panel); });
		}
	}
}
