/*
 * Send captures the ThrowableObject missile, and SendAll's callback casts the subscriber to
 * ISubscriber and passes the missile to OnMissileFinishedFlight.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageMissileFinishedFlight : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnMissileFinishedFlight(ThrowableObject missile);
		}

		public void Send(ThrowableObject missile)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnMissileFinishedFlight(missile); });
		}
	}
}
