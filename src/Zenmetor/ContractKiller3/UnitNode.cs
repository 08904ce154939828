using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A link from one node to the next one a unit may go to.
	/// </summary>
	[Serializable]
	public class UnitNodeLink
	{
		public UnitNode LinkedNode;

		/// <summary>
		/// False when the way to the linked node is a straight line, not a path over the nav mesh.
		/// </summary>
		public bool UseNavMesh = true;
	}

	/// <summary>
	/// A place in a room where a unit can stand. Nodes are grouped into frontlines (how far into the
	/// room they are) and zones (which part of the room); the links say where a unit can go next.
	/// </summary>
	public class UnitNode : MonoBehaviour
	{
		public int Zone;
		public int Frontline;

		/// <summary>
		/// A node the player only passes through on the way to the next one.
		/// </summary>
		public bool IsTransitional;

		public List<UnitNodeLink> Links = new List<UnitNodeLink>();

		/// <summary>
		/// The room game object the node belongs to.
		/// </summary>
		public GameObject ParentRoom { get; private set; }

		/// <summary>
		/// True where a unit on the node is behind cover.
		/// </summary>
		public virtual bool isCover
		{
			get { return false; }
		}

		public void SetParentRoom(GameObject room)
		{
			ParentRoom = room;
		}

		public static T CreateLink<T>(UnitNode linkedNode) where T : UnitNodeLink, new()
		{
			T link = new T();
			link.LinkedNode = linkedNode;
			return link;
		}

		/// <summary>
		/// Links from to to; the new link comes first in from's links. Player nodes get player node
		/// links.
		/// </summary>
		public static void Connect(UnitNode from, UnitNode to)
		{
			UnitNodeLink link = from is PlayerNode ? CreateLink<PlayerNodeLink>(to) : CreateLink<UnitNodeLink>(to);
			from.Links.Insert(0, link);
		}
	}
}
