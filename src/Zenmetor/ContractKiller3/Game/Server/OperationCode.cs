namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The network operations that have a timeout of their own (Env.netflow.GetOperationTimeout).
	/// </summary>
	public enum OperationCode
	{
		/// <summary>
		/// A command message to the game server (CGS).
		/// </summary>
		ZenmetorOnCGSMessage,
		ZenmetorOnLBEntriesByRankRange,
		ZenmetorOnLBPlayerEntry,
		/// <summary>
		/// The wait before a request the server could not take is sent again.
		/// </summary>
		ResendRequestLater,
	}
}
