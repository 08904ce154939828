/*
 * Forwards an animation event that calls OnAnimationEvent to the subscribers of AnimEvent; an
 * Animation component is required on the same object.
 */
using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    [RequireComponent(typeof (Animation))]
    public class AnimEventDispatcher : MonoBehaviour
    {
        public event Action AnimEvent;
        public void OnAnimationEvent()
        {
            // With no subscribers the event is null and nothing is raised.
            if (AnimEvent != null)
                AnimEvent();
        }
    }
}
