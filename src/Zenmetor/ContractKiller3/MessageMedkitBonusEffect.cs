/*
 * Send captures a float value, and SendAll's callback passes it unchanged to OnMedkitBonusEffect
 * on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMedkitBonusEffect : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMedkitBonusEffect(float value);
		}

		public void Send(float value)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMedkitBonusEffect(value); });
		}
	}
}
