/*
 * Send captures the rocketeer state implementation and a UnityEngine Vector3 target, and SendAll's
 * callback passes both to OnRocketeerAimingStarted; the finished message carries no target.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageRocketeerAimingStarted : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnRocketeerAimingStarted(StateMachine.IStateImplementation rocketeer, Vector3 target);
		}

		public void Send(StateMachine.IStateImplementation rocketeer, Vector3 target)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnRocketeerAimingStarted(rocketeer, target); });
		}
	}
}
