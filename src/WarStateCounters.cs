/*
 * Tracks health left and per-node shooting, damage and arrival data that the war behaviour
 * selectors read when deciding whether to relocate.
 */
using UnityEngine;
using Zenmetor.ContractKiller3.AI;
using Zenmetor.ContractKiller3.StateMachine.Events;
using Zenmetor.ContractKiller3.AI.Humanoid;
using Zenmetor.ContractKiller3.StateMachine.States;

public class WarStateCounters {
	public float hpPortionLeft = 1.0f;
	public int nodeShootingSessions;
	public bool nodeHadDamage;
	public float nodeArrivalTimestamp;
	public int relocationsCount;

	public WarStateCounters()
	{
	}

	/// <summary>
	/// Resets the per-node state, stamps the arrival time and counts every arrival, including the
	/// first.
	/// </summary>
	public void NewNode()
	{
		nodeShootingSessions = 0;
		nodeHadDamage = false;
		nodeArrivalTimestamp = UnityEngine.Time.time;
		++relocationsCount;
	}
}
