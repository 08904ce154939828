using System;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    /// <summary>
    /// Follows the game's memory use over a session: a sample every few seconds of real time,
    /// keeping the peak, which is logged when the session ends.
    /// </summary>
    public class MemTrackAnalytics
    {
        private const float SAMPLE_INTERVAL_SEC = 5f;

        private bool _running;
        private float _nextSampleTime;
        private int _peakBytes;

        public void StartUp()
        {
            _running = true;
            _peakBytes = 0;
            Sample();
        }

        public void Update()
        {
            if (_running && Time.realtimeSinceStartup >= _nextSampleTime)
            {
                Sample();
            }
        }

        public void ShutDown()
        {
            if (!_running)
            {
                return;
            }
            _running = false;
            Debug.Log("MemTrack: peak memory of the session " + (_peakBytes >> 20) + " MB");
        }

        private void Sample()
        {
            _peakBytes = Math.Max(_peakBytes, NativeUtils.GetCurrentMemoryBytes());
            _nextSampleTime = Time.realtimeSinceStartup + SAMPLE_INTERVAL_SEC;
        }
    }
}
