/*
 * Broadcasts an applied gameplay effect: Send hands it to OnGameplayEffectApplied of each current
 * subscriber, in subscription order.
 */
namespace Zenmetor.ContractKiller3
{
	public class GameplayEffectAppliedMessage : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnGameplayEffectApplied(GameplayEffect effect);
		}

		public void Send(GameplayEffect effect)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnGameplayEffectApplied(effect); });
		}
	}
}
