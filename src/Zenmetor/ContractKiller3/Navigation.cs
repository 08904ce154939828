using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.CharacterActor;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Paths for units in one room. The level's nav mesh is shared by all rooms: each room has a
	/// pivot in the nav mesh, and points are moved into nav mesh space and back with the room's
	/// transforms. Walking over the nav mesh itself is the engine's part; without it the path goes
	/// straight through the corners.
	/// </summary>
	public class Navigation : INavigation
	{
		static string _loadedNavMesh;
		static readonly Dictionary<string, NavigationPivot> _pivots = new Dictionary<string, NavigationPivot>();

		readonly Func<Vector3, Vector3> _roomToNav;
		readonly Func<Vector3, Vector3> _navToRoom;

		public Navigation(Func<Vector3, Vector3> roomToNav, Func<Vector3, Vector3> navToRoom)
		{
			_roomToNav = roomToNav;
			_navToRoom = navToRoom;
		}

		/// <summary>
		/// Takes the level's nav mesh; the rooms' pivots are looked up in it.
		/// </summary>
		public static void Load(string navMesh)
		{
			_loadedNavMesh = navMesh;
			_pivots.Clear();
			foreach (NavigationPivot pivot in UnityEngine.Object.FindObjectsOfType<NavigationPivot>())
				_pivots[pivot.name] = pivot;
		}

		public static void Release()
		{
			_loadedNavMesh = null;
			_pivots.Clear();
		}

		/// <summary>
		/// The pivot named after the room; a room the nav mesh does not know gets a pivot at the
		/// origin, so its room and nav mesh spaces are the same.
		/// </summary>
		public static NavigationPivot GetPivotForRoom(string roomName)
		{
			NavigationPivot pivot;
			if (!_pivots.TryGetValue(roomName, out pivot) || pivot == null)
			{
				pivot = new GameObject(roomName).AddComponent<NavigationPivot>();
				_pivots[roomName] = pivot;
			}
			return pivot;
		}

		public Vector3[] CalculatePath(Vector3[] corners, bool useNavMesh)
		{
			var path = new List<Vector3>(corners.Length);
			foreach (Vector3 corner in corners)
			{
				if (path.Count == 0 || path[path.Count - 1] != corner)
					path.Add(corner);
			}
			return path.ToArray();
		}
	}

	/// <summary>
	/// Where a room lies in the nav mesh.
	/// </summary>
	public class NavigationPivot : MonoBehaviour
	{
	}
}
