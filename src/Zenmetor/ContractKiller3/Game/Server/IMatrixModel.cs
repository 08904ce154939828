namespace Zenmetor.ContractKiller3.Game.Server
{
    /// <summary>
    /// A rectangular grid of cells read and written by Coord or by row and column; what
    /// HexagonalFieldWalker walks over.
    /// </summary>
    public interface IMatrixModel<TCell> : ICoordIndexable<TCell>, IRowColIndexable<TCell>, IFieldSize
    {
    }
}
