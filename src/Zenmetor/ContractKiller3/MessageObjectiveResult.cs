/*
 * Send captures an ObjectiveResult, and SendAll's callback passes it to OnObjectiveResult on the
 * subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageObjectiveResult : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnObjectiveResult(ObjectiveResult result);
		}

		public void Send(ObjectiveResult result)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnObjectiveResult(result); });
		}
	}
}
