/*
 * Seven logging levels, declared in order from All (0) through Off (6).
 */
namespace FenteVo.Cooperation.Logging
{
    public enum LoggingLevel
    {
        All,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Off,
    }
}
