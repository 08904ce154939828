/*
 * Send captures the rocketeer as a StateMachine.IStateImplementation, not a Unit, and SendAll's
 * callback passes it to OnRocketeerAimingFinished on the subscriber cast to ISubscriber.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingFinished : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingFinished(StateMachine.IStateImplementation rocketeer);
		}

		public void Send(StateMachine.IStateImplementation rocketeer)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnRocketeerAimingFinished(rocketeer); });
		}
	}
}
