/*
 * Empty MonoBehaviour whose Start does nothing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class GameplayRoomTestController : MonoBehaviour
	{
		void Start()
        {
        }
	}
}
