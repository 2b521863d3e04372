/*
 * Writes log lines to standard output, optionally prefixed with the local time. The public method
 * turns the sender into a type and supplies the shared default setting when none is given.
 */
using System;
using System.Globalization;

namespace FenteVo.PersistentStorage.Logging
{
    internal class ConsoleLogger: ILogger
    {
        public static readonly ConsoleLogger Instance = new ConsoleLogger();

        private ConsoleLogger()
        {
        }

        public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
        {
            // A Type passed as the sender is used as is, so callers can log under a class without
            // an instance of it.
            var senderType = sender as Type ?? sender.GetType();
            LogMessage(senderType, level, message, setting ?? LoggerSetting.Default);
        }

        private void LogMessage(Type senderType, LogLevel level, string message, LoggerSetting setting)
        {
            // With the default setting a line looks like "[14:05:09] Warning Some.Namespace.Class
            // text".
            var time = setting.LogTime ? $"[{DateTime.Now.ToString("HH:mm:ss", CultureInfo.CurrentCulture)}] " : string.Empty;
            Console.WriteLine($"{time}{level} {senderType.FullName} {message}");
        }
    }
}
