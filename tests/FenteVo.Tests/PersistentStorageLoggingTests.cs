/*
 * Checks that PsLogger passes one message to each registered custom logger and to its console
 * logger, and that a custom logger which throws, registered first, does not keep the next one from
 * receiving it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.PersistentStorage.Logging;
using Xunit;

namespace FenteVo.Tests
{
    public class PersistentStorageLoggingTests
    {
        private class ListLogger : ILogger
        {
            public readonly List<string> Messages = new List<string>();

            public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
            {
                Messages.Add($"{level}:{message}");
            }
        }

        private class ThrowingLogger : ILogger
        {
            public void LogMessage(object sender, LogLevel level, string message, LoggerSetting setting = null)
            {
                throw new InvalidOperationException();
            }
        }

        [Fact]
        public void PsLoggerPassesMessagesToCustomAndConsoleLoggers()
        {
            var custom = new ListLogger();
            var thrower = new ThrowingLogger();
            var console = new StringWriter();
            var oldOut = Console.Out;
            // Console output is captured in a StringWriter and restored in finally; the loggers
            // are removed there too, because PsLogger.Instance is shared by every test in the
            // process.
            Console.SetOut(console);
            PsLogger.Instance.AddCustomLogger(thrower);
            PsLogger.Instance.AddCustomLogger(custom);
            PsLogger.Instance.AddInternalLogger(InternalLoggerType.ConsoleLogger);
            try
            {
                PsLogger.Instance.LogMessage(this, LogLevel.Warning, "disk low", new LoggerSetting(false));
            }
            finally
            {
                Console.SetOut(oldOut);
                PsLogger.Instance.RemoveCustomLogger(InternalLoggerType.ConsoleLogger);
                PsLogger.Instance.RemoveCustomLogger(custom);
                PsLogger.Instance.RemoveCustomLogger(thrower);
            }

            Assert.Equal(new[] { "Warning:disk low" }, custom.Messages);
            // The console logger writes the level, the sender's full type name and the message,
            // separated by spaces.
            Assert.Equal($"Warning {typeof(PersistentStorageLoggingTests).FullName} disk low", console.ToString().Trim());
        }
    }
}
