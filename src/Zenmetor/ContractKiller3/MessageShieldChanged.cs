/*
 * Send captures a fully qualified Zenmetor.Destructible.Destructible and a float percentage, and
 * SendAll's callback passes both to OnShieldChanged on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageShieldChanged : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnShieldChanged(Zenmetor.Destructible.Destructible destructible, float percentage);
		}

		public void Send(Zenmetor.Destructible.Destructible destructible, float percentage)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnShieldChanged(destructible, percentage); });
		}
	}
}
