namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What an error dialog does when the player closes it.
	/// </summary>
	public enum ErrorDialogType
	{
		Close,
		Restart
	}
}
