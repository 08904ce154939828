/*
 * Passing true to SetLocked enables this object's collider and false disables it; Activate and
 * Deactivate do nothing.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class TutorialTouchInput : MonoBehaviour, ITutorialEntity
    {
        public void SetLocked(bool locked)
        {
            GetComponent<Collider>().enabled = locked;
        }

        public void Activate()
        {}

        public void Deactivate()
        {}
    }
}
