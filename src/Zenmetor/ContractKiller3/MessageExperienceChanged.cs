/*
 * Send captures the int exp value, and SendAll's callback casts the subscriber to ISubscriber and
 * passes it to OnExperienceChanged.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageExperienceChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnExperienceChanged(int exp);
		}

		public void Send(int exp)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnExperienceChanged(exp); });
		}
	}
}
