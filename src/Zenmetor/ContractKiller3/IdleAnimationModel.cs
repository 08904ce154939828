/*
 * Plays occasional weighted special idles on an Animator. Time accumulates from
 * Env.realTime.Delta. While a start countdown runs, it only counts down; otherwise, whenever
 * _doRarely.DoEvery(1) is true, it does one of two things. With no idle active, it picks a random
 * idle among those whose delayFromEnable has passed. With an idle active, it waits for the
 * animator's idle_in_progress bool to turn false, then clears. A chosen idle starts by setting its
 * named integer parameter, either at once or after delayBeforeStart.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Zenmetor.Actor;

namespace Zenmetor.ContractKiller3
{
    public class IdleAnimationModel : MonoBehaviour
    {
        public Animator modelAnimator;
        private static int IDLE_PROGRESS_PARAMETER = Animator.StringToHash("idle_in_progress");

        [Serializable]
        public class IdleSettings
        {
            public string parameterName;
            public int parameterValue;
            /// <summary>
            /// This is a relative chance, compared against the summed weights of the eligible
            /// idles.
            /// </summary>
            public float weight;
            /// <summary>
            /// The idle becomes eligible only after this much accumulated time since OnEnable.
            /// </summary>
            public float delayFromEnable;
            public float delayBeforeStart;
        }

        public List<IdleSettings> specialIdles = new List<IdleSettings>();

        private IdleSettings _currentSpecialIdle = null;
        private float _timeFromEnable = 0;
        private float _timeToStart;
        private DoRarely _doRarely;

        void Awake()
        {
            // Awake creates _doRarely before OnEnable's Clear resets it.
            _doRarely = new DoRarely();
            _doRarely.Reset();
        }

        void OnEnable()
        {
            _timeFromEnable = 0;
            Clear();
        }

        void Update()
        {
            _timeFromEnable += Env.realTime.Delta;
            // While a start countdown is positive, periodic picking and finish checks are skipped.
            if (_timeToStart > 0)
            {
                _timeToStart -= Env.realTime.Delta;
                if (_timeToStart <= 0)
                {
                    StartIdleAnimation();
                }
            }
            else if (_doRarely.DoEvery(1))
            {
                if (_currentSpecialIdle != null)
                {
                    CheckFinishIdle();
                }
                else
                {
                    TryGetNextIdle();
                }
            }
        }

        private void TryGetNextIdle()
        {
            var enabledIdles = specialIdles.FindAll(s => s.delayFromEnable <= _timeFromEnable);
            if (enabledIdles.Count == 0)
            {
                _currentSpecialIdle = null;
                // If nothing is eligible yet, no idle is chosen and the next periodic check tries
                // again.
                _timeToStart = 0;
                return;
            }

            float total_weight = 0;
            enabledIdles.ForEach(s => total_weight += s.weight);
            // Example: weights 1 and 3 give a total of 4. A roll of 2.5 becomes 1.5 after the
            // first idle and -1.5 after the second, so the second idle is chosen. A roll of 0, or
            // a total weight of 0, picks the first idle.
            float weight = UnityEngine.Random.Range(0f, total_weight);
            foreach (var idle in enabledIdles)
            {
                weight -= idle.weight;
                if (weight <= 0)
                {
                    _currentSpecialIdle = idle;
                    _timeToStart = _currentSpecialIdle.delayBeforeStart;
                    if (_timeToStart <= 0)
                    {
                        StartIdleAnimation();
                    }
                    break;
                }
            }
        }

        private void StartIdleAnimation()
        {
            if (_currentSpecialIdle != null)
            {
                modelAnimator.SetInteger(_currentSpecialIdle.parameterName, _currentSpecialIdle.parameterValue);
            }
        }

        private void CheckFinishIdle()
        {
            // The animator is expected to drop idle_in_progress when the special idle ends. Clear
            // then sets it back to true.
            if (!modelAnimator.GetBool(IDLE_PROGRESS_PARAMETER))
            {
                Clear();
            }
        }

        public void Clear()
        {
            _currentSpecialIdle = null;
            _doRarely.Reset();
            // This is also called from OnEnable, so re-enabling forgets any idle in progress.
            modelAnimator.SetBool(IDLE_PROGRESS_PARAMETER, true);
        }
    }
}
