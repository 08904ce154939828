namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The base of every command's reply. Fields of a reply are named as the server's JSON keys.
	/// </summary>
	public class BaseResponse
	{
		/// <summary>
		/// Set by the server when prizes wait for the player; RewardEvents then asks for them
		/// (checkForPrizes).
		/// </summary>
		public bool pendingRewards;
	}
}
