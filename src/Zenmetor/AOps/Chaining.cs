using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Runs operations one after another: the next one is made from the first when the first
    /// succeeds.
    /// </summary>
    public static class Chaining
    {
        /// <summary>
        /// The chain finishes with the second operation. A failure of the first operation (or of the
        /// factory) fails the chain and the second operation is never made.
        /// </summary>
        public static ChainedOperation<TFirst, TSecond> Chain<TFirst, TSecond>(this TFirst first, Func<TFirst, TSecond> next)
            where TFirst : IOperation
            where TSecond : IOperation
        {
            return new ChainedOperation<TFirst, TSecond>(first, next);
        }

        /// <summary>
        /// Like Chain, for a second operation that gives a result with a progress.
        /// </summary>
        public static ChainedFunc<TFirst, TProgress, TResult> ChainWithResult<TProgress, TResult, TFirst>(TFirst first, Func<TFirst, IFunc<TProgress, TResult>> next)
            where TFirst : IOperation
        {
            return new ChainedFunc<TFirst, TProgress, TResult>(first, next);
        }
    }

    public class ChainedOperation<TFirst, TSecond> : OperationBase.OperationBase
        where TFirst : IOperation
        where TSecond : IOperation
    {
        private readonly TFirst _first;
        private readonly Func<TFirst, TSecond> _next;
        private TSecond _second;
        private bool _secondStarted;

        internal ChainedOperation(TFirst first, Func<TFirst, TSecond> next)
        {
            _first = first;
            _next = next;
            _first.finished += OnFirstFinished;
        }

        protected TFirst first { get { return _first; } }

        protected TSecond second { get { return _second; } }

        protected bool secondStarted { get { return _secondStarted; } }

        /// <summary>
        /// A function of this chain whose result is made from both operations once the chain succeeds.
        /// </summary>
        public IFunc<TResult> WithResult<TResult>(Func<TFirst, TSecond, TResult> resultSelector)
        {
            return this.ToFunc(chain => resultSelector(_first, _second));
        }

        protected override void CancelImplementation()
        {
            if (_secondStarted)
            {
                _second.Cancel();
            }
            else
            {
                _first.Cancel();
            }
            // An operation that does not finish on Cancel still ends the chain here.
            FinishWithException(new OperationCanceledException());
        }

        private void OnFirstFinished()
        {
            if (isFinished)
            {
                return;
            }
            if (_first.exception != null)
            {
                FinishWithException(_first.exception);
                return;
            }

            try
            {
                _second = _next(_first);
            }
            catch (Exception ex)
            {
                FinishWithException(ex);
                return;
            }
            if (_second == null)
            {
                FinishWithException(new InvalidOperationException("The next operation of the chain is null"));
                return;
            }
            _secondStarted = true;
            _second.finished += () => FinishWithException(_second.exception);
        }
    }

    public class ChainedFunc<TFirst, TProgress, TResult> : ChainedOperation<TFirst, IFunc<TProgress, TResult>>
        where TFirst : IOperation
    {
        internal ChainedFunc(TFirst first, Func<TFirst, IFunc<TProgress, TResult>> next) : base(first, next)
        {
        }

        /// <summary>
        /// The chain as a function: its result is the second operation's, and its progress is made
        /// from both operations (the second one is null until the first has succeeded).
        /// </summary>
        public IFunc<TNewProgress, TResult> WithProgress<TNewProgress>(Func<TFirst, IFunc<TProgress, TResult>, TNewProgress> progressSelector)
        {
            return new ProgressFunc<TNewProgress>(this, progressSelector);
        }

        private class ProgressFunc<TNewProgress> : IFunc<TNewProgress, TResult>
        {
            private readonly ChainedFunc<TFirst, TProgress, TResult> _chain;
            private readonly Func<TFirst, IFunc<TProgress, TResult>, TNewProgress> _progressSelector;

            public ProgressFunc(ChainedFunc<TFirst, TProgress, TResult> chain, Func<TFirst, IFunc<TProgress, TResult>, TNewProgress> progressSelector)
            {
                _chain = chain;
                _progressSelector = progressSelector;
            }

            public event Action finished
            {
                add { _chain.finished += value; }
                remove { _chain.finished -= value; }
            }

            public bool isFinished { get { return _chain.isFinished; } }

            public Exception exception { get { return _chain.exception; } }

            public TResult result
            {
                get { return _chain.isFinished && _chain.exception == null ? _chain.second.result : default(TResult); }
            }

            public TNewProgress progress
            {
                get { return _chain.secondStarted ? _progressSelector(_chain.first, _chain.second) : default(TNewProgress); }
            }

            public void Cancel()
            {
                _chain.Cancel();
            }
        }
    }
}
