using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks a debug (cheat) control: the tutorial never disables its collider.
	/// </summary>
	public class CheatsElement : MonoBehaviour
	{
	}
}
