/*
 * Runs an Action on a pool thread through a Future that returns null. The operation finishes on
 * the main thread, either cleanly or with the exception the action threw; cancelling disposes the
 * Future.
 */
using System;
using Zenmetor.AOps.OperationBase;

namespace Zenmetor.ContractKiller3.AOps
{
    public class ThreadOperation : OperationBase
    {
        private readonly Future<object> _future;

        public ThreadOperation(Action action)
        {
            _future = new Future<object>(() => { LangUtils.InvokeEvent(action); return null; });

            if (_future.IsDone)
            {
                Finish();
            }
            else
            {
                _future.finished += Finish;
            }
        }

        protected override void CancelImplementation()
        {
            _future.Dispose();
        }

        private void Finish()
        {
            try
            {
                // Reading Value is what surfaces the worker's exception; the null result itself is
                // not used.
                var value = _future.Value;
                FinishWithException(null);
            }
            catch (Exception ex)
            {
                FinishWithException(ex);
            }
        }
    }
}
