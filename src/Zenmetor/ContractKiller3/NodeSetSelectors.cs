using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Common part of the node set selectors: the sets and groups of a room. A room without node sets
	/// is one set itself.
	/// </summary>
	public abstract class NodeSetSelectorBase : INodeSetSelector
	{
		GameObject _room;
		protected UnitNodesSet _lastRoomNodeSet;

		public UnitNodesSet SelectNodeSet(GameObject room)
		{
			_room = room;
			List<UnitNodesSet> sets = new List<UnitNodesSet>(room.GetComponentsInChildren<UnitNodesSet>(true));
			sets.RemoveAll(s => s.gameObject == room);
			if (sets.Count == 0)
			{
				UnitNodesSet own = room.GetComponent<UnitNodesSet>();
				return own != null ? own : room.AddComponent<UnitNodesSet>();
			}
			return Select(sets);
		}

		public void SetLastRoomNodeSet(UnitNodesSet set)
		{
			_lastRoomNodeSet = set;
		}

		public List<NodeSetsGroup> GetAllActiveSetGroups()
		{
			var groups = new List<NodeSetsGroup>();
			if (_room != null)
				groups.AddRange(_room.GetComponentsInChildren<NodeSetsGroup>(false));
			return groups;
		}

		protected abstract UnitNodesSet Select(List<UnitNodesSet> sets);
	}

	/// <summary>
	/// Any of the room's node sets, at random.
	/// </summary>
	public class NodeSetSelectorRandom : NodeSetSelectorBase
	{
		protected override UnitNodesSet Select(List<UnitNodesSet> sets)
		{
			return sets[Random.Range(0, sets.Count)];
		}
	}

	/// <summary>
	/// At random, but not the set the room had last time while it has another one (the endless mode
	/// plays the same rooms over and over).
	/// </summary>
	public class NodeSetSelectorEndlessRandom : NodeSetSelectorBase
	{
		protected override UnitNodesSet Select(List<UnitNodesSet> sets)
		{
			if (sets.Count > 1 && _lastRoomNodeSet != null)
				sets.Remove(_lastRoomNodeSet);
			return sets[Random.Range(0, sets.Count)];
		}
	}

	/// <summary>
	/// The node set the mission names; a name the room does not have gives a random set.
	/// </summary>
	public class NodeSetSelectorImplicit : NodeSetSelectorBase
	{
		readonly string _nodeSetName;

		public NodeSetSelectorImplicit(string nodeSetName)
		{
			_nodeSetName = nodeSetName;
		}

		protected override UnitNodesSet Select(List<UnitNodesSet> sets)
		{
			UnitNodesSet named = sets.Find(s => s.name == _nodeSetName);
			if (named == null)
			{
				Debug.LogWarning("No node set " + _nodeSetName + ", a random one is used");
				named = sets[Random.Range(0, sets.Count)];
			}
			return named;
		}
	}
}
