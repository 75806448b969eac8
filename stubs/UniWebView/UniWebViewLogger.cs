// Stand-in for UniWebView's logger: keeps the log level it is given.
public class UniWebViewLogger
{
    public enum Level
    {
        Verbose = 0,
        Off = 99
    }

    static readonly UniWebViewLogger instance = new UniWebViewLogger();

    public static UniWebViewLogger Instance { get { return instance; } }

    public Level LogLevel { get; set; }

    UniWebViewLogger()
    {
        LogLevel = Level.Off;
    }
}
