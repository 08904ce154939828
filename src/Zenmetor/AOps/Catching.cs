using System;
using System.Collections.Generic;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Handles the exception an operation fails with:
    /// <c>Catching.Catch(op).On&lt;SomeException&gt;(ex => ...).Done()</c>.
    /// </summary>
    public static class Catching
    {
        public static Catcher Catch(IOperation operation)
        {
            return new Catcher(operation);
        }

        public class Catcher
        {
            private readonly IOperation _operation;
            private readonly List<KeyValuePair<Type, Func<Exception, Exception>>> _handlers = new List<KeyValuePair<Type, Func<Exception, Exception>>>();

            internal Catcher(IOperation operation)
            {
                _operation = operation;
            }

            /// <summary>
            /// The handler gets an exception of type TException and returns the exception the
            /// result fails with: the same one, another one, or null to turn the failure into a
            /// success. Handlers are tried in the order added; only the first whose type matches runs.
            /// </summary>
            public Catcher On<TException>(Func<TException, Exception> handler) where TException : Exception
            {
                _handlers.Add(new KeyValuePair<Type, Func<Exception, Exception>>(typeof(TException), ex => handler((TException)ex)));
                return this;
            }

            /// <summary>
            /// The operation that finishes when the caught one does, its failure passed through the
            /// handlers.
            /// </summary>
            public IOperation Done()
            {
                return new CatchOperation(_operation, _handlers);
            }
        }

        private class CatchOperation : OperationBase.OperationBase
        {
            private readonly IOperation _operation;
            private readonly List<KeyValuePair<Type, Func<Exception, Exception>>> _handlers;

            public CatchOperation(IOperation operation, List<KeyValuePair<Type, Func<Exception, Exception>>> handlers)
            {
                _operation = operation;
                _handlers = handlers;
                _operation.finished += OnFinished;
            }

            protected override void CancelImplementation()
            {
                _operation.Cancel();
            }

            private void OnFinished()
            {
                Exception ex = _operation.exception;
                if (ex != null)
                {
                    foreach (var handler in _handlers)
                    {
                        if (handler.Key.IsInstanceOfType(ex))
                        {
                            try
                            {
                                ex = handler.Value(ex);
                            }
                            catch (Exception handlerException)
                            {
                                ex = handlerException;
                            }
                            break;
                        }
                    }
                }
                FinishWithException(ex);
            }
        }
    }
}
