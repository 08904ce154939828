using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The nodes of a room. A room holds one or more alternative node sets; the selector picks the
	/// one used, and the others are switched off (with their door points, which then become spots
	/// for filler doors).
	/// </summary>
	public class RoomNodes
	{
		readonly INodeSetSelector _selector;
		UnitNodesSet _nodesSet;
		List<UnitNode> _nodes = new List<UnitNode>();

		RoomNodes(INodeSetSelector selector)
		{
			_selector = selector;
		}

		public static RoomNodes Create(GameObject room, INodeSetSelector selector)
		{
			RoomNodes nodes = new RoomNodes(selector);
			nodes.ReInit(room);
			return nodes;
		}

		/// <summary>
		/// Picks the node set again and takes its nodes.
		/// </summary>
		public void ReInit(GameObject room)
		{
			_nodesSet = _selector.SelectNodeSet(room);

			foreach (UnitNodesSet set in room.GetComponentsInChildren<UnitNodesSet>(true))
			{
				if (set != _nodesSet && set.gameObject != room)
					set.gameObject.SetActive(false);
			}
			_nodesSet.gameObject.SetActive(true);

			_nodes = new List<UnitNode>(_nodesSet.GetComponentsInChildren<UnitNode>(true));
			foreach (UnitNode node in _nodes)
				node.SetParentRoom(room);
		}

		public UnitNodesSet GetNodesSet()
		{
			return _nodesSet;
		}

		public void SetLastRoomNodeSet(UnitNodesSet set)
		{
			_selector.SetLastRoomNodeSet(set);
		}

		/// <summary>
		/// The room's own list: removing a node from it takes the node out of the room.
		/// </summary>
		public List<UnitNode> GetAllNodes()
		{
			return _nodes;
		}

		/// <summary>
		/// The first node that satisfies the specification, or null.
		/// </summary>
		public UnitNode Get(INodeSpecification specification)
		{
			return _nodes.Find(specification.IsSatisfied);
		}

		public List<UnitNode> GetAll(INodeSpecification specification)
		{
			return _nodes.FindAll(specification.IsSatisfied);
		}

		/// <summary>
		/// The free firing nodes with cover on the frontline and zone; null when there are none.
		/// </summary>
		public List<EnemyFiringNode> GetFreeCoveredFirinigNodesGroup(int frontline, int zone)
		{
			return GetFreeFiringNodes(frontline, zone, true);
		}

		/// <summary>
		/// The free firing nodes on the frontline and zone; null when there are none.
		/// </summary>
		public List<EnemyFiringNode> GetFreeFiringNodes(int frontline, int zone)
		{
			return GetFreeFiringNodes(frontline, zone, false);
		}

		List<EnemyFiringNode> GetFreeFiringNodes(int frontline, int zone, bool coveredOnly)
		{
			var result = new List<EnemyFiringNode>();
			foreach (UnitNode node in _nodes)
			{
				EnemyFiringNode firingNode = node as EnemyFiringNode;
				if (firingNode != null && firingNode.Frontline == frontline && firingNode.Zone == zone
					&& !firingNode.IsOccupied && (!coveredOnly || firingNode.isCover))
				{
					result.Add(firingNode);
				}
			}
			return result.Count > 0 ? result : null;
		}
	}

	/// <summary>
	/// One arrangement of a room's nodes (with its door points).
	/// </summary>
	public class UnitNodesSet : MonoBehaviour
	{
	}

	/// <summary>
	/// A group of alternative node sets of a room.
	/// </summary>
	public class NodeSetsGroup : MonoBehaviour
	{
	}

	/// <summary>
	/// Matches nodes of type T (or derived from it).
	/// </summary>
	public class NodeTypeSpecification<T> : NodeCompositeSpecification where T : UnitNode
	{
		public override bool IsSatisfied(UnitNode node)
		{
			return node is T;
		}
	}
}
