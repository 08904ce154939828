/*
 * Offers read-only access to a T at a given row and column.
 */
namespace Zenmetor.ContractKiller3.Game.Server {
    public interface IRowColIndexable<T> {
        T this[int row, int col]  { get; }
    }
}
