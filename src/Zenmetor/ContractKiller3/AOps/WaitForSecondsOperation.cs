/*
 * Finishes after a given number of seconds of frame time, counted by a coroutine that adds
 * Time.deltaTime each frame. The coroutine and a DestructionDetector live on the caller's
 * GameObject, or on a new one when owner is null, and destroying that host cancels the wait. On
 * finish or cancel, the operation removes what it added.
 */
using System;
using System.Collections;
using Zenmetor.AOps;
using Zenmetor.AOps.OperationBase;
using UnityEngine;

namespace Zenmetor.ContractKiller3.AOps
{
    public class WaitForSecondsOperation : ActionBase<float>
    {
        private float _currentTime;
        private float _fireTime;
        private readonly DestructionDetector _detector;
        private readonly bool _destroyOwner;
        private readonly GameObject _owner;

        public WaitForSecondsOperation(float seconds, GameObject owner)
        {
            DestructionDetector detector;
            if (owner != null)
            {
                detector = owner.AddComponent<DestructionDetector>();
            }
            else
            {
                detector = new GameObject("WaitForSecondsOperation").AddComponent<DestructionDetector>();
            }

            _detector = detector;
            _detector.destroy += CancelImplementation;
            _owner = _detector.gameObject;

            _fireTime = seconds;
            _destroyOwner = owner == null;

            _detector.StartCoroutine(Update());
        }

        protected override float CalculateProgress()
        {
            // E.g. 1.5 s elapsed of 3 s gives 0.5; the clamp keeps the last frame's overshoot from
            // taking the value above 1.
            return Mathf.Clamp01(_currentTime / _fireTime);
        }

        protected override void CancelImplementation()
        {
            if (!isFinished)
            {
                FinishWithException(new OperationCanceledException());
            }
        }

        private IEnumerator Update()
        {
            while (_currentTime < _fireTime)
            {
                _currentTime += Time.deltaTime;
                yield return null;
            }
            // If seconds is zero or less, the loop never runs, and because StartCoroutine runs up
            // to the first yield at once, the operation finishes inside the constructor.
            FinishWithException(null);
        }

        protected override void FinishWithException(Exception ex)
        {
            base.FinishWithException(ex);
            // Unhooked before the detector is destroyed, so its OnDestroy does not cancel an
            // operation that has already finished.
            _detector.destroy -= CancelImplementation;

            if (_destroyOwner)
            {
                // Only a GameObject created by the constructor is destroyed; a caller's owner just
                // loses the detector component.
                UnityEngine.Object.Destroy(_owner);
            }
            else
            {
                UnityEngine.Object.Destroy(_detector);
            }
        }
    }
}
