/*
 * Bank page dot: ProgressDot over Transform with no added members.
 */
using NGUIControlsLibrary;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class BankDot : ProgressDot<Transform>
	{}
}
