/*
 * Coroutine body that waits a number of seconds and then runs a callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
    internal static class CoroutineUtils
    {
        public static IEnumerator WaitFor(float seconds, Action onComplete)
        {
            // Negative delays are clamped to zero.
            if (seconds < 0)
            {
                seconds = 0;
            }

            if (onComplete == null)
            {
                // Because this is an iterator, the check runs when the coroutine is first
                // advanced, not when WaitFor is called.
                throw new ArgumentNullException("onComplete");
            }

            yield return new WaitForSeconds(seconds);

            onComplete();
        }
    }
}
