/*
 * Checks conversion between the library's logging levels and log4net levels, and that a root level
 * changed at run time reaches existing loggers once the configuration-changed event is raised.
 */
using System;
using FenteVo.Cooperation.Logging;
using log4net;
using Xunit;
using Log4NetLevel = log4net.Core.Level;

namespace FenteVo.Tests
{
    public class CooperationLoggingTests
    {
        [Fact]
        public void LevelsConvertBothWaysAndUnknownLevelsThrow()
        {
            // Every LoggingLevel value must survive the round trip through its log4net level.
            foreach (LoggingLevel level in Enum.GetValues(typeof(LoggingLevel)))
                Assert.Equal(level, LoggingLevelConverter.ToDataContractType(LoggingLevelConverter.ToLog4NetType(level)));
            Assert.Equal(Log4NetLevel.Warn, LoggingLevelConverter.ToLog4NetType(LoggingLevel.Warn));
            // Notice is a log4net level with no LoggingLevel counterpart, and 99 is no defined
            // LoggingLevel; both throw.
            Assert.Throws<ArgumentOutOfRangeException>(() => LoggingLevelConverter.ToDataContractType(Log4NetLevel.Notice));
            Assert.Throws<ArgumentOutOfRangeException>(() => LoggingLevelConverter.ToLog4NetType((LoggingLevel)99));
        }

        [Fact]
        public void RootLevelChangedAtRunTimeReachesLoggers()
        {
            // The hierarchy is shared by the whole process and may already be configured by
            // another test; if not, a memory appender collects the output.
            if (!LoggingUtils.Hierarchy.Configured)
                log4net.Config.BasicConfigurator.Configure(LoggingUtils.Hierarchy, new log4net.Appender.MemoryAppender());
            var log = LogManager.GetLogger(typeof(CooperationLoggingTests));
            var before = LoggingUtils.RootLogger.Level;
            var changed = 0;
            LoggingUtils.Hierarchy.ConfigurationChanged += (s, e) => changed++;
            try
            {
                LoggingUtils.RootLogger.Level = Log4NetLevel.Error;
                LoggingUtils.RaiseConfigurationChanged();
                Assert.False(log.IsInfoEnabled);
                LoggingUtils.RootLogger.Level = Log4NetLevel.Debug;
                LoggingUtils.RaiseConfigurationChanged();
                Assert.True(log.IsDebugEnabled);
                Assert.Equal(2, changed);
            }
            finally
            {
                // The root level is restored, so other tests sharing the hierarchy don't see the
                // change.
                LoggingUtils.RootLogger.Level = before;
            }
        }
    }
}
