using System;

namespace Zenmetor.AOps.OperationBase
{
    /// <summary>
    /// Base of the operations: keeps the finished state and the exception, and raises finished once.
    /// Subclasses call FinishWithException when the outcome is known (null on success).
    /// </summary>
    public abstract class OperationBase : IOperation
    {
        private Action _onFinish;
        private bool _isFinished;
        private Exception _exception;

        /// <summary>
        /// A handler added after completion runs at once instead of being stored.
        /// </summary>
        public event Action finished
        {
            add
            {
                if (_isFinished)
                {
                    value();
                }
                else
                {
                    _onFinish += value;
                }
            }
            remove
            {
                _onFinish -= value;
            }
        }

        public bool isFinished { get { return _isFinished; } }

        public Exception exception { get { return _exception; } }

        /// <summary>
        /// Does nothing once finished. The implementation is expected to finish the operation.
        /// </summary>
        public void Cancel()
        {
            if (!_isFinished)
            {
                CancelImplementation();
            }
        }

        protected abstract void CancelImplementation();

        /// <summary>
        /// Only the first call counts; later calls are ignored. The state is set before the
        /// handlers run, so they see a finished operation.
        /// </summary>
        protected virtual void FinishWithException(Exception ex)
        {
            if (_isFinished)
            {
                return;
            }

            _exception = ex;
            _isFinished = true;
            Action onFinish = _onFinish;
            _onFinish = null;
            if (onFinish != null)
            {
                onFinish();
            }
        }
    }
}
