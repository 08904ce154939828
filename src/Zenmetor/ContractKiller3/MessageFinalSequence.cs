/*
 * Send captures one of the two Type values, STARTED or Finished, and SendAll's callback passes it
 * to OnFinalSequence on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageFinalSequence : Message
	{
		public enum Type
		{
			STARTED,
			Finished
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnFinalSequence(Type type);
		}

		public void Send(Type type)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnFinalSequence(type); });
		}
	}
}
