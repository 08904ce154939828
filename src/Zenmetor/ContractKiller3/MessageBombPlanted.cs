/*
 * Send hands SendAll a callback that casts the subscriber it is given to ISubscriber with as and
 * calls OnBombPlanted; a subscriber lacking that interface makes the call throw.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageBombPlanted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnBombPlanted();
		}

		public void Send()
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnBombPlanted(); });
		}
	}
}
