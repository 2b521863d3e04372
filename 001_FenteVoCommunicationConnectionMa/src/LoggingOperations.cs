using System.IO;
using System.Linq;
using FenteVo.Cooperation.Logging;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;

namespace FenteVo.Communication.ConnectionManager
{
    public static class LoggingOperations
    {
        /// <summary>
        /// The "Traffic" logger has its own level, so traffic logging can be toggled apart from the
        /// root level.
        /// </summary>
        private static readonly Logger TrafficLogger =
            (Logger)LoggingUtils.Hierarchy.GetLogger("Traffic");

        /// <summary>
        /// Gets directory where log files are stored.
        /// </summary>
        public static readonly string LoggingDirectory =
            LoggingUtils.Hierarchy.GetAppenders()
                .OfType<FileAppender>()
                .Select(appender => Path.GetDirectoryName(appender.File))
                .Distinct()
                .Single();

        /// <summary>
        /// Gets logging level to be used.
        /// </summary>
        public static Level GetLoggingLevel()
        {
            return LoggingUtils.RootLogger.Level;
        }

        /// <summary>
        /// Sets logging level to be used.
        /// </summary>
        public static void SetLoggingLevel(Level valueToSet)
        {
            LoggingUtils.RootLogger.Level = valueToSet;
            LoggingUtils.RaiseConfigurationChanged();
        }

        /// <summary>
        /// Gets indication whether data traffic is logged.
        /// </summary>
        public static bool IsTrafficLoggingEnabled()
        {
            // Debug or anything more verbose counts as enabled.
            return TrafficLogger.Level <= Level.Debug;
        }

        /// <summary>
        /// Enables or disables data traffic logging.
        /// </summary>
        public static void SetTrafficLoggingEnabled(bool enable)
        {
            // All or Off override whatever level was configured. Disabling and then enabling does
            // not restore the original level.
            TrafficLogger.Level = enable ? Level.All : Level.Off;
            LoggingUtils.RaiseConfigurationChanged();
        }
    }
}
