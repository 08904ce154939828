/*
 * Runs a function once on a thread-pool thread and keeps its result or exception. The main thread
 * can either block on Value or be told through the finished event. The worker publishes completion
 * with a volatile flag and a ManualResetEvent that Value creates only when it has to wait. It then
 * queues the IsDone update and the finished handlers onto the main thread through
 * Env.callbackPump.
 */
using System;
using System.Threading;

namespace Zenmetor.ContractKiller3.AOps
{
    internal class Future<T> : IDisposable
    {
        private readonly Func<T> _func;
        private Exception _except;
        private T _value;
        private ManualResetEvent _mre;
        private Action _finished;
        private volatile bool _computed;

        public Future(Func<T> func)
        {
            _func = func;
            ThreadPool.QueueUserWorkItem(Worker);
        }

        public event Action finished
        {
            add
            {
                // Once IsDone is set, a new handler runs right away instead of being stored, so
                // late subscribers are still called.
                if (IsDone)
                {
                    value();
                }
                else
                {
                    _finished += value;
                }
            }
            remove
            {
                _finished -= value;
            }
        }

        public bool IsDone { get; private set; }

        public T Value
        {
            get
            {
                // Blocks until the worker signals. _mre is published, then the worker's completion
                // flag is re-read after a full barrier. If completion is seen, it does not wait: the
                // worker may still set the event, so it is left open.
                if (!_computed)
                {
                    _mre = new ManualResetEvent(false);
                    Thread.MemoryBarrier();
                    if (!_computed)
                    {
                        _mre.WaitOne();
                    }
                }

                // The worker's exception is rethrown on every read of Value.
                if (_except != null)
                {
                    throw _except;
                }
                return _value;
            }
        }

        public void Dispose()
        {
            if (_mre != null)
            {
                _mre.Close();
                _mre = null;
            }

            // Queues the handlers to the main thread without waiting for the worker. RaiseFinished
            // clears them, so the worker's own later call does not run these handlers again.
            Env.callbackPump.CallOnMainThread(RaiseFinished);
        }

        private void Worker(object state)
        {
            try
            {
                _value = _func();
            }
            catch (Exception ex)
            {
                _except = ex;
            }
            finally
            {
                _computed = true;
                Thread.MemoryBarrier();
                if (_mre != null)
                {
                    _mre.Set();
                }

                Env.callbackPump.CallOnMainThread(() =>
                {
                    IsDone = true;
                    RaiseFinished();
                });
            }
        }

        private void RaiseFinished()
        {
            Action handlers = _finished;
            _finished = null;
            LangUtils.InvokeEvent(handlers);
        }
    }
}
