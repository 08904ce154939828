namespace Zenmetor.AOps.OperationBase
{
    /// <summary>
    /// Base of the operations without a result that report a progress of type TProgress.
    /// </summary>
    public abstract class ActionBase<TProgress> : OperationBase
    {
        public TProgress progress { get { return CalculateProgress(); } }

        protected abstract TProgress CalculateProgress();
    }
}
