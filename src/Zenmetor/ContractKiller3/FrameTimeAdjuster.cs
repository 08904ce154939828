/*
 * Slows the game deliberately by sleeping the main thread each frame for one of four durations in
 * milliseconds. GetInstance creates a single object on first use, and CycleFrameTime steps through
 * the durations, wrapping back to no delay.
 */
using System.Threading;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    public class FrameTimeAdjuster : MonoBehaviour
    {
        /// <summary>
        /// Lazily created; once the object is destroyed Unity's null comparison makes GetInstance
        /// build a new one.
        /// </summary>
        private static FrameTimeAdjuster _instance;
        private int _frameTimeId;

        /// <summary>
        /// Sleep lengths in milliseconds, indexed by _frameTimeId.
        /// </summary>
        private int[] FRAME_TIMES = new int[]
        {
            0,
            100,
            200,
            500

        };

        private void Awake()
        {
            _frameTimeId = 0;
        }

        private void Update()
        {
            // Index 0 holds 0, which skips sleeping.
            if (FRAME_TIMES[_frameTimeId] > 0)
            {
                // A 200 ms sleep alone limits the game to under 5 frames per second.
                Thread.Sleep(FRAME_TIMES[_frameTimeId]);
            }
        }

        public static FrameTimeAdjuster GetInstance()
        {
            if (_instance == null)
            {
                GameObject obj = new GameObject("FrameTimeAdjuster");
                FrameTimeAdjuster component = obj.AddComponent<FrameTimeAdjuster>();
                _instance = component;
            }
            return _instance;
        }

        public void CycleFrameTime()
        {
            // Wraps around: from index 3, (3 + 1) % 4 gives 0.
            _frameTimeId = (_frameTimeId + 1) % FRAME_TIMES.Length;
        }

    }
}
