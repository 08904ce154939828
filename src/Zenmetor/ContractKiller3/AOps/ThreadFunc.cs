/*
 * Wraps a Future so that a function runs on a pool thread and this operation finishes on the main
 * thread with its result, or with the exception it threw.
 */
using System;
using Zenmetor.AOps.OperationBase;

namespace Zenmetor.ContractKiller3.AOps
{
    public class ThreadFunc<T> : FuncBase<T>
    {
        private readonly Future<T> _future;

        public ThreadFunc(Func<T> func)
        {
            _future = new Future<T>(func);
            _future.finished += Finish;
        }

        protected override void CancelImplementation()
        {
            _future.Dispose();
        }

        private void Finish()
        {
            try
            {
                // Value rethrows the worker's exception, and that exception becomes the
                // operation's failure.
                FinishWithResult(_future.Value);
            }
            catch (Exception ex)
            {
                FinishWithException(ex);
            }
        }
    }
}
