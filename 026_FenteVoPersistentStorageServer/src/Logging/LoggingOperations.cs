/*
 * Reads and changes the root logger level, and announces each change through the logging
 * utilities. The log directory is computed once, when the type is first used; Single throws unless
 * the file appenders share exactly one directory.
 */
using FenteVo.Cooperation.Logging;
using log4net.Appender;
using log4net.Core;
using System.IO;
using System.Linq;

namespace FenteVo.PersistentStorage.Server.Logging
{
    public static class LoggingOperations
    {

        public static Level GetLoggingLevel()
        {
            return LoggingUtils.RootLogger.Level;
        }

        public static void SetLoggingLevel(Level valueToSet)
        {
            LoggingUtils.RootLogger.Level = valueToSet;
            LoggingUtils.RaiseConfigurationChanged();
        }

        public static readonly string LoggingDirectory =LoggingUtils.Hierarchy.GetAppenders()
            .OfType<FileAppender>()
            .Select(appender => Path.GetDirectoryName(appender.File))
            .Distinct()
            .Single();
    }
}
