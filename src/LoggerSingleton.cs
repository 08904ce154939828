/// <summary>
/// Base of the game's named loggers (GlobalLogger, DroneLogger, the nested Logger classes of the
/// services...). Each subclass names its logger in its constructor, e.g. "GlobalLogger.IAPs";
/// the dots in the name form the hierarchy of loggers. Name and level are kept once per T.
/// </summary>
public class LoggerSingleton<T> where T : LoggerSingleton<T>
{
    private static Zenmetor.Logger _logger = new Zenmetor.Logger(typeof(T).Name);

    /// <summary>
    /// Replaces the logger of T with one of this name; the level set so far is kept.
    /// </summary>
    protected static void SetLoggerName(string name)
    {
        Zenmetor.Logger logger = new Zenmetor.Logger(name);
        logger.level = _logger.level;
        _logger = logger;
    }

    protected static void SetLevel(Zenmetor.Logging.Level level)
    {
        _logger.level = level;
    }
}
