/*
 * Destroys its game object on Awake in play mode, so it exists only while editing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class EditTimeOnlyObject : MonoBehaviour
    {
        private void Awake()
        {
            if (Application.isPlaying)
                Destroy(gameObject);
        }
    }
}
