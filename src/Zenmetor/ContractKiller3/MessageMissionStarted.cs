/*
 * Send captures the mission id string, and SendAll's callback passes it to OnMissionStarted on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissionStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissionStarted(string missionId);
		}

		public void Send(string missionId)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMissionStarted(missionId); });
		}
	}
}
