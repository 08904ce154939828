namespace Zenmetor.ContractKiller3{
    /// <summary>
    /// Node that can be reserved so other units can't use it.
    /// </summary>
	public interface IOccupiedNode{
        #pragma warning disable 0108
        /// <summary>
        /// Read and written by callers; true marks the node as taken by one unit.
        /// </summary>
        bool IsOccupied{ get; set; }
        #pragma warning restore 0108
    }
}
