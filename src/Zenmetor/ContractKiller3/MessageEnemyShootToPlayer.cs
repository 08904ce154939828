/*
 * Send captures the shooter Unit, and SendAll's callback casts the subscriber to ISubscriber and
 * passes that unit to OnEnemyShootToPlayer.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageEnemyShootToPlayer : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnEnemyShootToPlayer(Unit shooter);
		}

		public void Send(Unit shooter)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnEnemyShootToPlayer(shooter); });
		}
	}
}
