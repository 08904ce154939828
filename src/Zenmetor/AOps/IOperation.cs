using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// An asynchronous operation. It finishes once, with or without an exception; a handler added to
    /// finished after that runs at once.
    /// </summary>
    public interface IOperation
    {
        event Action finished;

        bool isFinished { get; }

        /// <summary>
        /// Null when the operation succeeded (or has not finished yet).
        /// </summary>
        Exception exception { get; }

        /// <summary>
        /// Stops an operation that has not finished yet; it then finishes with an exception.
        /// </summary>
        void Cancel();
    }
}
