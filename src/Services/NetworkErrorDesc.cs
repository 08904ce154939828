namespace Services
{
	/// <summary>
	/// A network error for Env.networkWatchdog: the dialog that tells the player about it, and a short
	/// text for the log.
	/// </summary>
	public class NetworkErrorDesc
	{
		public string caption;
		public string message;
		/// <summary>
		/// What the dialog does when closed (Restart restarts the game).
		/// </summary>
		public Zenmetor.ContractKiller3.ErrorDialogType dialogType;
		public string printoutUI;
	}
}
