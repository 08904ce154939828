/*
 * Broadcasts that a unit of a given kind spawned: Send hands the kind and unit to subscribers'
 * OnUnitSpawned through SendAll.
 */
namespace Zenmetor.ContractKiller3
{
	public class UnitSpawnedMessage : Message
	{
		public enum Type
		{
			Enemy,
			Boss,
			BossDrone,
			Player,
			PlayerDrone
		}

		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitSpawned(Type type, Unit unit);
		}

		public void Send(Type type, Unit unit)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitSpawned(type, unit); });
		}
	}
}
