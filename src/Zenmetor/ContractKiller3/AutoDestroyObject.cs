/*
 * Schedules its game object for destruction LifeTime seconds after Awake.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class AutoDestroyObject : MonoBehaviour
    {
        public float LifeTime;

        void Awake()
        {
            Destroy(gameObject, LifeTime);
        }
    }
}
