using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A link between player nodes: how the player leaves the node it starts from and how it crouches
	/// into cover at the linked node.
	/// </summary>
	[Serializable]
	public class PlayerNodeLink : UnitNodeLink
	{
		public enum CrouchTypesEnum
		{
			Forward,
			Flip,
			Slide
		}

		public enum CrouchingSideEnum
		{
			Left,
			Right
		}

		public enum LeavingSideEnum
		{
			Forward,
			Left,
			Right
		}

		/// <summary>
		/// The crouch animations the arrival may pick from; empty or null means Forward.
		/// </summary>
		public CrouchTypesEnum[] crouchVariants = new CrouchTypesEnum[0];

		public CrouchingSideEnum crouchingSide = CrouchingSideEnum.Right;

		public LeavingSideEnum leavingSide = LeavingSideEnum.Forward;

		/// <summary>
		/// The player jumps over the cover (or down a cliff) instead of stepping out of it.
		/// </summary>
		public bool jumpOver;
	}

	/// <summary>
	/// A node the player moves between: a cover, a door, a checkpoint, or the start, finish or an
	/// objective of a room.
	/// </summary>
	public class PlayerNode : UnitNode
	{
		public enum NodeType
		{
			Cover,
			Start,
			CheckPoint,
			Objective,
			Finish
		}

		public enum DoorType
		{
			Wing,
			Auto
		}

		/// <summary>
		/// The side the player comes out of cover on.
		/// </summary>
		public enum OverpassType
		{
			Left,
			Right
		}

		public enum ObjectiveType
		{
			Intel,
			Bomb
		}

		public NodeType Type;
		public OverpassType NodeOverpassType;
		public ObjectiveType NodeObjectiveType;
		public bool IsDoorNode;
		public DoorType TypeOfDoor;

		/// <summary>
		/// For a finish node: the side of the door the player comes through.
		/// </summary>
		public OverpassType EntranceType;

		/// <summary>
		/// The player stands, rather than crouches, behind this cover.
		/// </summary>
		public bool IsStandingNode;

		public float CameraForwardShift;
		public float CameraHorizontalShift;

		/// <summary>
		/// The enemy zones that have a line of fire to this node; an empty list means all of them.
		/// </summary>
		public List<int> VisibleFromZones = new List<int>();

		public override bool isCover
		{
			get { return !IsDoorNode && Type != NodeType.Finish; }
		}

		/// <summary>
		/// The direction the player faces in cover on this node.
		/// </summary>
		public Vector3 NodeForward
		{
			get { return transform.forward; }
		}

		public Quaternion NodeForwardRotation
		{
			get { return transform.rotation; }
		}

		public bool CanShootFrom(int zone)
		{
			return VisibleFromZones.Count == 0 || VisibleFromZones.Contains(zone);
		}
	}
}
