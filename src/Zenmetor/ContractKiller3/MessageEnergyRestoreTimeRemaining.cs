/*
 * Send captures the int time value, and SendAll's callback passes it unchanged to
 * OnEnergyRestoreTimeRemaining on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEnergyRestoreTimeRemaining : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnergyRestoreTimeRemaining(int time);
		}

		public void Send(int time)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnEnergyRestoreTimeRemaining(time); });
		}
	}
}
