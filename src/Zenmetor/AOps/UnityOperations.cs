using System;
using System.Collections;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Operations that run on the engine's frame loop.
    /// </summary>
    public static class UnityOperations
    {
        /// <summary>
        /// Runs the routine as a coroutine of the starter. The operation finishes when the routine
        /// ends, or fails with the exception the routine throws. Yielded values (null, WaitForSeconds,
        /// nested routines...) are handed to the engine unchanged.
        /// </summary>
        public static IOperation FromRoutine(IEnumerator routine, CoroutineStarter coroutineStarter)
        {
            return new RoutineOperation(routine, coroutineStarter);
        }

        private class RoutineOperation : OperationBase.OperationBase
        {
            private readonly IEnumerator _routine;
            private readonly IEnumerator _runner;
            private readonly CoroutineStarter _coroutineStarter;

            public RoutineOperation(IEnumerator routine, CoroutineStarter coroutineStarter)
            {
                _routine = routine;
                _coroutineStarter = coroutineStarter;
                _runner = Run();
                // A routine that ends before its first yield finishes the operation inside this call.
                _coroutineStarter.StartCoroutine(_runner);
            }

            protected override void CancelImplementation()
            {
                _coroutineStarter.StopCoroutine(_runner);
                FinishWithException(new OperationCanceledException());
            }

            private IEnumerator Run()
            {
                while (!isFinished)
                {
                    object current;
                    try
                    {
                        if (!_routine.MoveNext())
                        {
                            break;
                        }
                        current = _routine.Current;
                    }
                    catch (Exception ex)
                    {
                        FinishWithException(ex);
                        yield break;
                    }
                    yield return current;
                }
                FinishWithException(null);
            }
        }
    }
}
