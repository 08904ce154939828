using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Operations derived from another operation when it finishes.
    /// </summary>
    public static class Transformation
    {
        /// <summary>
        /// Runs the action after the operation succeeds. The returned operation finishes after the
        /// action, fails with the action's exception if it threw, and fails with the operation's
        /// exception (without running the action) if the operation failed.
        /// </summary>
        public static IOperation Do<TOp>(this TOp operation, Action<TOp> action) where TOp : IOperation
        {
            return new ToFuncOperation<TOp, object>(operation, op =>
            {
                action(op);
                return null;
            });
        }

        /// <summary>
        /// A function whose result is taken from the operation once it succeeds. A failure of the
        /// operation or of the selector fails the function.
        /// </summary>
        public static IFunc<TResult> ToFunc<TResult, TOp>(this TOp operation, Func<TOp, TResult> resultSelector) where TOp : IOperation
        {
            return new ToFuncOperation<TOp, TResult>(operation, resultSelector);
        }

        /// <summary>
        /// Runs the action when the operation finishes, whether it succeeded or failed, and returns
        /// the same operation.
        /// </summary>
        public static TOp Finally<TOp>(this TOp operation, Action<TOp> action) where TOp : IOperation
        {
            operation.finished += () => action(operation);
            return operation;
        }

        private class ToFuncOperation<TOp, TResult> : OperationBase.FuncBase<TResult> where TOp : IOperation
        {
            private readonly TOp _operation;
            private readonly Func<TOp, TResult> _resultSelector;

            public ToFuncOperation(TOp operation, Func<TOp, TResult> resultSelector)
            {
                _operation = operation;
                _resultSelector = resultSelector;
                _operation.finished += OnFinished;
            }

            protected override void CancelImplementation()
            {
                _operation.Cancel();
            }

            private void OnFinished()
            {
                if (_operation.exception != null)
                {
                    FinishWithException(_operation.exception);
                    return;
                }

                TResult result;
                try
                {
                    result = _resultSelector(_operation);
                }
                catch (Exception ex)
                {
                    FinishWithException(ex);
                    return;
                }
                FinishWithResult(result);
            }
        }
    }
}
