/*
 * Destroys its own GameObject immediately in Awake, so any object carrying this component is
 * removed as soon as it loads.
 */
using Zenmetor.ContractKiller3;
using Zenmetor.SoundManager;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using PrototypeGame = Zenmetor.ContractKiller3.PrototypeGame;

namespace Zenmetor.ContractKiller3
{
	public class GameplayTestController : MonoBehaviour
	{
		//
		// INITIALIZATION
		//
		
		void Awake()
		{
			DestroyImmediate(gameObject);
		}
	}
}
