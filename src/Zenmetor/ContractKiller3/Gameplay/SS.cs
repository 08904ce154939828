using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3.Gameplay
{
	/// <summary>
	/// The room's scripted spawns: the steps a room runs when it becomes active.
	/// </summary>
	public static class SS
	{
		/// <summary>
		/// Spawns enemies of the listed types (defensive unit ids), the i-th on the i-th spawn node,
		/// delayAfterStart seconds after the room starts. Types without a node of their own use the
		/// last node, or the spawn object's place when there are no nodes.
		/// </summary>
		public class Action_Spawn : MonoBehaviour
		{
			public float delayAfterStart;

			public List<string> enemyTypes = new List<string>();

			public List<UnitNode> spawnNodes = new List<UnitNode>();

			/// <summary>
			/// The units come in already fighting instead of on patrol.
			/// </summary>
			public bool spawnInWarState;

			public List<string> GetEnemyTypes()
			{
				return new List<string>(enemyTypes);
			}

			public UnitNode GetSpawnNode(int index)
			{
				if (spawnNodes.Count == 0)
					return null;
				return spawnNodes[Mathf.Min(index, spawnNodes.Count - 1)];
			}
		}
	}
}
