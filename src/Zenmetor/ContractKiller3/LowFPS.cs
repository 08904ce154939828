/*
 * Lowers the frame rate by sleeping the main thread each frame for one frame's worth of
 * milliseconds at TargetFPS.
 */
using System;
using System.Threading;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class LowFPS : MonoBehaviour
    {
        public float TargetFPS = 10f;

        private void Start()
        {
            // Values below 1 throw when Start runs.
            if (TargetFPS < 1f)
            {
                throw new ArgumentOutOfRangeException("TargetFPS must be greater than 1.0f");
            }
        }

        private void Update()
        {
            // TargetFPS 10 sleeps 100 ms, truncated to whole milliseconds; frame work adds to
            // this, so the real rate is lower.
            Thread.Sleep((int) (1000f / TargetFPS));
        }
    }
}
