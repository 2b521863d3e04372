/*
 * Forwards log messages to log4net through a logger named after the sender's type. When the single
 * instance is created, it loads the XML file named by the "log4net" application setting, unless
 * log4net is already configured.
 */
using System;
using System.IO;
using log4net;
using log4net.Config;

namespace FenteVo.PersistentStorage.Logging
{
    internal class Log4NetLogger : ILogger
    {
        public static readonly Log4NetLogger Instance = new Log4NetLogger();

        private Log4NetLogger()
        {
            //we need to overwrite the configuration only if it has not been configured yet
            var configPath = System.Configuration.ConfigurationManager.AppSettings["log4net"];
            // An existing log4net configuration is kept, and with no "log4net" setting nothing is
            // loaded here.
            if (!LogManager.GetRepository().Configured && configPath != null)
                try
                {
                    XmlConfigurator.Configure(new FileInfo(configPath));
                }
                catch { /*ignored*/ }
        }

        public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
        {
            var senderType = sender as Type ?? sender.GetType();
            LogMessage(senderType, level, message);
        }

        private void LogMessage(Type senderType, LogLevel level, string message)
        {
            // Each sender type gets its own log4net logger, so its output can be filtered per
            // class in the configuration.
            var logger = LogManager.GetLogger(senderType);

            switch (level)
            {
                case LogLevel.Error:
                    logger.Error(message);
                    break;
                case LogLevel.Warning:
                    logger.Warn(message);
                    break;
                case LogLevel.Info:
                    logger.Info(message);
                    break;
                case LogLevel.Debug:
                    logger.Debug(message);
                    break;
                default:
                    // Reached only for values outside the four defined levels, such as a cast
                    // integer; PsLogger swallows this exception.
                    throw new ArgumentOutOfRangeException(nameof(level), level, null);
            }
        }
    }
}
