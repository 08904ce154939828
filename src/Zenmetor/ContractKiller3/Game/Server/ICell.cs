/*
 * Exposes a cell's grid position as a row and a column.
 */
namespace Zenmetor.ContractKiller3.Game.Server {
    public interface ICell {
        int row { get; }
        int col { get; }
    }
}
