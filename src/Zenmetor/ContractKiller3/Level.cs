using System.Collections.Generic;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The level being played: its rooms in the order they were loaded (the order the player goes
	/// through them) and the pool of its enemies.
	/// </summary>
	public class Level
	{
		static Level _instance;

		public static Level Instance
		{
			get
			{
				if (_instance == null)
					_instance = new Level();
				return _instance;
			}
		}

		Level()
		{
			Rooms = new List<Room>();
			UnitsPool = new UnitsPool();
		}

		public List<Room> Rooms { get; private set; }

		public UnitsPool UnitsPool { get; private set; }

		/// <summary>
		/// Rooms of an earlier level that are gone are dropped first.
		/// </summary>
		public void RegisterRoom(Room room)
		{
			Rooms.RemoveAll(r => r == null);
			if (!Rooms.Contains(room))
				Rooms.Add(room);
		}

		/// <summary>
		/// The room after the given one, or null for the last one.
		/// </summary>
		public Room GetNextRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			return index >= 0 && index + 1 < Rooms.Count ? Rooms[index + 1] : null;
		}

		/// <summary>
		/// The room before the given one, or null for the first one.
		/// </summary>
		public Room GetPrevRoom(Room room)
		{
			int index = Rooms.IndexOf(room);
			return index > 0 ? Rooms[index - 1] : null;
		}
	}
}
