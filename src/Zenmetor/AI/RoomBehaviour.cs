using System;
using Zenmetor.ContractKiller3;

namespace Zenmetor.AI
{
	/// <summary>
	/// The room a unit is in. roomChangedEvent tells when the unit moves to another room.
	/// </summary>
	public class RoomBehaviour
	{
		public event Action<Room> roomChangedEvent;

		public Unit unit { get; private set; }

		public Room CurrentRoom { get; private set; }

		public void Init(Unit unit)
		{
			this.unit = unit;
		}

		public void Cleanup()
		{
			roomChangedEvent = null;
			CurrentRoom = null;
			unit = null;
		}

		/// <summary>
		/// Setting the room the unit is already in changes nothing.
		/// </summary>
		public void SetRoom(Room room)
		{
			if (room == CurrentRoom)
				return;

			CurrentRoom = room;
			if (roomChangedEvent != null)
				roomChangedEvent(room);
		}
	}

	/// <summary>
	/// An actor with a level, shown next to its name.
	/// </summary>
	public interface IActorWithLevel
	{
		int Level { get; }
	}

	/// <summary>
	/// A unit set up from the reference data.
	/// </summary>
	public interface IUnit
	{
		void InitByRef(Zenmetor.ContractKiller3.Model.DefensiveUnitRef unitRef);

		void InitMetadata(UnitMetaData meta);

		void ModifyWeaponsDamage(float multiplier);
	}
}
