namespace Zenmetor.ContractKiller3{
	/// <summary>
	/// Spawn node.
	/// </summary>
	public interface ISpawnNode{
        #pragma warning disable 0108
		/// <summary>
		/// Read and written by callers; true marks the node as usable for spawning.
		/// </summary>
		bool IsSpawn{ get; set; }
        #pragma warning restore 0108
	}
}
