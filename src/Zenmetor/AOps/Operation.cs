using System;

namespace Zenmetor.AOps
{
    /// <summary>
    /// Operations made from plain code.
    /// </summary>
    public static class Operation
    {
        /// <summary>
        /// Runs the action at once; the returned operation is already finished, failed with the
        /// action's exception if it threw.
        /// </summary>
        public static IOperation FromAction(Action action)
        {
            return new ActionOperation(action);
        }

        private class ActionOperation : OperationBase.OperationBase
        {
            public ActionOperation(Action action)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    FinishWithException(ex);
                    return;
                }
                FinishWithException(null);
            }

            protected override void CancelImplementation()
            {
                // Finished in the constructor, so there is nothing to cancel.
            }
        }
    }
}
