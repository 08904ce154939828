/*
 * Send captures a UnitPlate.PlateType, a visible flag and the Unit, and SendAll's callback passes
 * them in that order to OnUnitPlatePart.
 */
namespace Zenmetor.ContractKiller3
{
	public class MessageUnitPlatePart : Message
	{
		public interface ISubscriber : Message.ISubscriber
		{
			void OnUnitPlatePart(UnitPlate.PlateType part, bool visible, Unit unit);
		}

		public void Send(UnitPlate.PlateType part, bool visible, Unit unit)
		{
			SendAll((Message.ISubscriber m) => { (m as ISubscriber).OnUnitPlatePart(part, visible, unit); });
		}
	}
}
