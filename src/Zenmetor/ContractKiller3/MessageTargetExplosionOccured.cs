/*
 * Send captures the ExplosiveActor, and SendAll's callback passes it to OnTargetExplosionOccured;
 * MessageExplosionOccured, by contrast, sends no actor.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageTargetExplosionOccured : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnTargetExplosionOccured(ExplosiveActor actor);
		}

		public void Send(ExplosiveActor actor)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnTargetExplosionOccured(actor); });
		}
	}
}
