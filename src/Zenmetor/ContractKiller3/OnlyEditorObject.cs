/*
 * Destroys its game object whenever Awake runs, with no check of play mode or platform.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class OnlyEditorObject : MonoBehaviour
    {
        void Awake()
        {
            Destroy(gameObject);
        }
    }
}
