namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Marks the screens where the player buys things: leaving them for another kind of screen
	/// closes the store session (ScreensManager).
	/// </summary>
	public interface IPurchaisingScreen
	{
	}
}
