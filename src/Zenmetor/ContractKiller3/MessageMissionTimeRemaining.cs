/*
 * Send captures an int time, and SendAll's callback passes it to OnMissionTimeRemaining on the
 * subscriber after an as-cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionTimeRemaining(int time);
		}

		public void Send(int time)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMissionTimeRemaining(time); });
		}
	}
}
