namespace Zenmetor
{
	/// <summary>
	/// A named logger: the name says which part of the game a line comes from
	/// ("GlobalLogger.GameState.Inventory"), the level is the lowest level it reports.
	/// LoggerSingleton keeps one per logger class.
	/// </summary>
	public class Logger
	{
		public Logger(string name)
		{
			this.name = name;
		}

		public string name { get; private set; }

		public Logging.Level level { get; set; }
	}
}
