namespace SettlersEngine
{
    /// <summary>
    /// An item that knows its own position in the priority queue holding it (-1 when it is in none).
    /// </summary>
    public interface IIndexedObject
    {
        int Index { get; set; }
    }
}
