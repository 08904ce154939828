/*
 * Raises the destroy event when Unity destroys this component or its GameObject.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps
{
public class DestructionDetector : MonoBehaviour
{
	public event System.Action destroy;
	
	void OnDestroy()
	{
        LangUtils.InvokeEvent(destroy);
	}
}

}
