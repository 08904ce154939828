/*
 * Send captures the int sensitivity level, and SendAll's callback passes it to
 * OnSensitivityChanged on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageSensitivityChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnSensitivityChanged(int sensitivityLevel);
		}

		public void Send(int sensitivityLevel)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnSensitivityChanged(sensitivityLevel); });
		}
	}
}
