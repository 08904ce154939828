namespace zenmetor.Gluon
{
	/// <summary>
	/// Level of a line of the client's log (GluonClient.LogMessage), handed to the game's log handler.
	/// </summary>
	public enum LogLevel
	{
		LOG_LEVEL_DEBUG,
		LOG_LEVEL_INFO,
		LOG_LEVEL_WARN,
		LOG_LEVEL_ERROR,
	}
}
