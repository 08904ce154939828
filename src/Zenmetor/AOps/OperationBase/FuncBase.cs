namespace Zenmetor.AOps.OperationBase
{
    /// <summary>
    /// Base of the operations that give a result.
    /// </summary>
    public abstract class FuncBase<T> : OperationBase, IFunc<T>
    {
        private T _result;

        public T result { get { return _result; } }

        protected void FinishWithResult(T result)
        {
            if (isFinished)
            {
                return;
            }

            _result = result;
            FinishWithException(null);
        }
    }
}
