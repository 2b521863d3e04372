/*
 * Declares the contract every sink implements, the four severities, and the built-in sink kinds
 * PsLogger can select.
 */
namespace FenteVo.PersistentStorage.Logging
{
    public interface ILogger
    {
        void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null);
    }

    public enum LogLevel
    {
        Error,
        Warning,
        Info,
        Debug
    }

    public enum InternalLoggerType
    {
        Log4Net,
        ConsoleLogger
    }
}
