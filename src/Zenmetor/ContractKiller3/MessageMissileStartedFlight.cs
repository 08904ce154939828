/*
 * Send captures the missile and a UnityEngine Ray for its flight, and SendAll's callback passes
 * both to OnMissileStartedFlight; Ray is a struct, so the callback holds a copy.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class MessageMissileStartedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileStartedFlight(ThrowableObject missile, Ray flight);
		}

		public void Send(ThrowableObject missile, Ray flight)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMissileStartedFlight(missile, flight); });
		}
	}
}
