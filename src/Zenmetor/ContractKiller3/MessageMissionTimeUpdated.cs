/*
 * Send gives SendAll a callback that calls OnMissionTimeUpdated on the subscriber cast to
 * ISubscriber; no time value is passed.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeUpdated : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeUpdated();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMissionTimeUpdated(); });
		}
	}
}
