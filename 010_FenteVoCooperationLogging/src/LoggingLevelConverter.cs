/*
 * Translates between log4net's Level objects and the LoggingLevel enum in both directions, pairing
 * the seven named levels one to one. Any value outside that set throws ArgumentOutOfRangeException
 * rather than being rounded to a nearby level. This includes other log4net levels and enum casts
 * that name no member.
 */
using System;
using Log4NetLevel = log4net.Core.Level;

namespace FenteVo.Cooperation.Logging
{
    public static class LoggingLevelConverter
    {
        #region Methods

        /// <summary>
        /// Compares the argument against each static log4net level in turn. A level with no
        /// counterpart, such as Trace or Critical, matches none and falls through to the throw.
        /// </summary>
        public static LoggingLevel ToDataContractType(Log4NetLevel log4NetLevel)
        {
            if (log4NetLevel == Log4NetLevel.All)
            {
                return LoggingLevel.All;
            }

            if (log4NetLevel == Log4NetLevel.Debug)
            {
                return LoggingLevel.Debug;
            }

            if (log4NetLevel == Log4NetLevel.Info)
            {
                return LoggingLevel.Info;
            }

            if (log4NetLevel == Log4NetLevel.Warn)
            {
                return LoggingLevel.Warn;
            }

            if (log4NetLevel == Log4NetLevel.Error)
            {
                return LoggingLevel.Error;
            }

            if (log4NetLevel == Log4NetLevel.Fatal)
            {
                return LoggingLevel.Fatal;
            }

            if (log4NetLevel == Log4NetLevel.Off)
            {
                return LoggingLevel.Off;
            }

            // The unmatched Level is attached as the actual value, so the exception message shows
            // which level was unsupported.
            throw new ArgumentOutOfRangeException("log4NetLevel", log4NetLevel, null);
        }

        /// <summary>
        /// This is the inverse of ToDataContractType, so a round trip through both methods returns
        /// the same level for every named member.
        /// </summary>
        public static Log4NetLevel ToLog4NetType(LoggingLevel dataContractLevel)
        {
            switch (dataContractLevel)
            {
                case LoggingLevel.All:
                    return Log4NetLevel.All;
                case LoggingLevel.Debug:
                    return Log4NetLevel.Debug;
                case LoggingLevel.Info:
                    return Log4NetLevel.Info;
                case LoggingLevel.Warn:
                    return Log4NetLevel.Warn;
                case LoggingLevel.Error:
                    return Log4NetLevel.Error;
                case LoggingLevel.Fatal:
                    return Log4NetLevel.Fatal;
                case LoggingLevel.Off:
                    return Log4NetLevel.Off;
                default:
                    // Reached only by integers cast to LoggingLevel that name no member, e.g.
                    // (LoggingLevel)7.
                    throw new ArgumentOutOfRangeException("dataContractLevel", dataContractLevel, null);
            }
        }

        #endregion
    }
}
