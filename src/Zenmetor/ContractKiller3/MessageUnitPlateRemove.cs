/*
 * Send captures a DestructibleActor, and SendAll's callback passes it to OnUnitPlateRemove on the
 * subscriber cast to ISubscriber; it takes an actor, not a Unit.
 */
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
	public class MessageUnitPlateRemove : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitPlateRemove(DestructibleActor actor);
		}

		public void Send(DestructibleActor actor)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitPlateRemove(actor); });
		}
	}
}
