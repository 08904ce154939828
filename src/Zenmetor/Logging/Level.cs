namespace Zenmetor.Logging
{
	/// <summary>
	/// Level of a Logger; MemoryFiller sets its logger to DEBUG.
	/// </summary>
	public enum Level
	{
		DEBUG,
	}
}
