/// <summary>
/// Logger singleton that names itself GlobalLogger when constructed.
/// </summary>
public class GlobalLogger: LoggerSingleton<GlobalLogger>
{
    public GlobalLogger()
    {
        SetLoggerName("GlobalLogger");
    }

}
