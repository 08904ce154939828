namespace Zenmetor.AOps
{
    /// <summary>
    /// An operation that gives a result when it succeeds. The result is the default value until then,
    /// and stays so when the operation fails.
    /// </summary>
    public interface IFunc<out T> : IOperation
    {
        T result { get; }
    }

    /// <summary>
    /// An operation with a result and a progress that can be read while it runs.
    /// </summary>
    public interface IFunc<out TProgress, out TResult> : IFunc<TResult>
    {
        TProgress progress { get; }
    }
}
