using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Zenmetor.AOps.MainThreadCallbackPump;

namespace Zenmetor.AOps.Coroutines
{
    /// <summary>
    /// A main-thread callback pump drained once per frame by a coroutine of the given starter.
    /// Must be created on the main thread.
    /// </summary>
    public class CoroutineCallbackPump : IMainThreadCallbackPump
    {
        private readonly CoroutineStarter _coroutineStarter;
        private readonly Queue<Action> _callbacks = new Queue<Action>();
        private readonly int _mainThreadId;
        private int _lastPumpFrame;

        public CoroutineCallbackPump(CoroutineStarter coroutineStarter)
        {
            _coroutineStarter = coroutineStarter;
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;
            _coroutineStarter.StartCoroutine(Pump());
        }

        public void CallOnMainThread(Action callback)
        {
            lock (_callbacks)
            {
                _callbacks.Enqueue(callback);
            }

            // The pumping coroutine is gone if its host object was destroyed; a call from the main
            // thread starts it again when it has not run this frame or the last.
            if (Thread.CurrentThread.ManagedThreadId == _mainThreadId
                && _lastPumpFrame != Time.frameCount && _lastPumpFrame != Time.frameCount - 1)
            {
                _coroutineStarter.StartCoroutine(Pump());
            }
        }

        private IEnumerator Pump()
        {
            while (true)
            {
                _lastPumpFrame = Time.frameCount;
                while (true)
                {
                    Action callback;
                    lock (_callbacks)
                    {
                        if (_callbacks.Count == 0)
                        {
                            break;
                        }
                        callback = _callbacks.Dequeue();
                    }
                    // A failing callback is logged and does not stop the pump.
                    try
                    {
                        callback();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
                yield return null;
            }
        }
    }
}
