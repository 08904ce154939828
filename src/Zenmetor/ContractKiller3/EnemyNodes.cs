using System;
using UnityEngine;
using Zenmetor.ContractKiller3.AI.Humanoid;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A node an enemy shoots from, in the open or behind cover on some sides. Only one unit takes it
	/// at a time.
	/// </summary>
	public class EnemyFiringNode : UnitNode, IOccupiedNode
	{
		[Flags]
		public enum CoverType
		{
			None = 0,
			Left = 1,
			Right = 2
		}

		public CoverType CoverTypes;

		public ShootingPoses[] ShootingPosesSupported = new ShootingPoses[] { ShootingPoses.OpenSpaceStanding };

		public bool IsOccupied { get; set; }

		public override bool isCover
		{
			get { return CoverTypes != CoverType.None; }
		}
	}

	/// <summary>
	/// A point of the path a heavy gunner walks along.
	/// </summary>
	public class EnemyPathNode : UnitNode
	{
	}

	/// <summary>
	/// A point a drone flies to.
	/// </summary>
	public class EnemyDroneNode : UnitNode, IOccupiedNode
	{
		public bool IsOccupied { get; set; }
	}
}
