namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Constants of UTC time, for timers that run to the next UTC midnight.
	/// </summary>
	public static class Utc
	{
		public const int secondsInADay = 24 * 60 * 60;
	}
}
