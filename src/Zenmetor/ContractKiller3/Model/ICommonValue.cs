/*
 * A value known by id that can be told to Invalidate itself.
 */
namespace Zenmetor.ContractKiller3.Model{
    public interface ICommonValue{
        string id { get; }
        void Invalidate();
    }
}
