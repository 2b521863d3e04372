/*
 * Sends each message to every registered logger, starting with the log4net logger only. Callers
 * use the single shared instance, add or remove the built-in sinks by kind or their own ILogger
 * implementations, and may pass a LoggerSetting that each sink can read. LoggerSetting is an
 * immutable set of display options.
 */
using System.Collections.Generic;
using System.Drawing;

namespace FenteVo.PersistentStorage.Logging
{
    public class PsLogger : ILogger
    {
        public static readonly PsLogger Instance = new PsLogger();

        /// <summary>
        /// Because this is a set, adding the same logger twice keeps one entry; the built-in sinks
        /// are singletons, so adding one kind twice has no extra effect.
        /// </summary>
        private readonly ISet<ILogger> _internalLoggers = new HashSet<ILogger>();

        private PsLogger()
        {
            //by default we use log4net logger
            AddInternalLogger(InternalLoggerType.Log4Net);
        }

        public void AddCustomLogger(ILogger logger)
        {
            _internalLoggers.Add(logger);
        }

        public void RemoveCustomLogger(ILogger logger)
        {
            _internalLoggers.Remove(logger);
        }

        public void AddInternalLogger(InternalLoggerType logger)
        {
            AddCustomLogger(GetInternalLogger(logger));
        }

        /// <summary>
        /// Removal by kind works because the lookup returns the same singleton instance that was
        /// added.
        /// </summary>
        public void RemoveCustomLogger(InternalLoggerType logger)
        {
            RemoveCustomLogger(GetInternalLogger(logger));
        }

        public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
        {
            // HashSet order is not defined, so the sinks get each message in no guaranteed order.
            foreach (var logger in _internalLoggers)
                try
                {
                    logger.LogMessage(sender, level, message, setting);
                } catch { /* ignored */ }
        }

        private static ILogger GetInternalLogger(InternalLoggerType logger)
        {
            switch (logger)
            {
                case InternalLoggerType.Log4Net:
                    return Log4NetLogger.Instance;
                case InternalLoggerType.ConsoleLogger:
                    return ConsoleLogger.Instance;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(logger), logger, null);
            }
        }
    }

    public class LoggerSetting
    {
        /// <summary>
        /// Used when no setting is passed: time shown and no text color.
        /// </summary>
        public static readonly LoggerSetting Default = new LoggerSetting();

        public LoggerSetting(bool logTime = true, Color? textColor = null)
        {
            LogTime = logTime;
            TextColor = textColor;
        }

        public bool LogTime { get; }

        public Color? TextColor { get; }
    }
}
