namespace FenteVo.PersistentStorage.PersistentStorageImportShared
{
    using System;
    using System.Globalization;
    using System.IO;
    using FenteVo.Cooperation;
    using FenteVo.PersistentStorage.Logging;
    using FenteVo.PersistentStorage.PersistentStorageImportShared.Properties;
    using FenteVo.PersistentStorageModules.Dto;
    using FenteVo.PersistentStorageModules.Dto.PsParametrization;

    /// <summary>
    /// Worker for validating console line arguments
    /// </summary>
    public static class ConsoleArgsWorker
    {
        /// <summary>
        /// The help parameter name
        /// </summary>
        private const string HelpParameterName = "help";

        /// <summary>
        /// The only newer parameter name
        /// </summary>
        private const string OnlyNewerParameterName = "newer";

        /// <summary>
        /// The path parameter name
        /// </summary>
        private const string PathParameterName = "p";

        /// <summary>
        /// The exit ok status
        /// </summary>
        public const int ExitOk = 0;

        /// <summary>
        /// The exit args error status
        /// </summary>
        public const int ExitArgsError = 1;

        /// <summary>
        /// The exit importer error status
        /// </summary>
        public const int ExitImporterError = 2;

        /// <summary>
        /// The logger
        /// </summary>
        private static ILogger logger;

        /// <summary>
        /// Parses and valids arguments
        /// </summary>
        /// <param name="args">The raw args</param>
        /// <param name="mode">The mode</param>
        /// <param name="path">The path</param>
        /// <param name="overwriteOnlyByNewer">The only newer flag</param>
        public static void ParseAndValidArgs(string[] args, CustomizationMode mode, out string path, out bool overwriteOnlyByNewer)
        {
            // The logger is read here rather than at type load, so LogAndExit can only be used
            // after this method has started.
            logger = PsLogger.Instance;

            var commandLineArgsParser = new CommandLineArgumentsParser(args, ParseTypes.CaseInsensitive);
            var parametrization = PsParametrizationFactory.GetInstance().Create(mode);

            // Help is checked before the path, so a help request exits with ExitOk even when no
            // path is given.
            if (commandLineArgsParser.SwitchExists(HelpParameterName))
            {
                LogAndExit(ExitOk, string.Format(CultureInfo.InvariantCulture, Resources.ConsoleHelp, PathParameterName, OnlyNewerParameterName, HelpParameterName), new LoggerSetting(false, null));
            }

            // Assigned before any exit path so the out parameter is definitely set; its value is
            // only used if validation passes.
            overwriteOnlyByNewer = commandLineArgsParser.SwitchExists(OnlyNewerParameterName);

            if (!commandLineArgsParser.ParameterExists(PathParameterName, out path))
            {
                // Environment.Exit does not return, so path is never used unset after this call.
                LogAndExit(ExitArgsError, string.Format(Resources.ErrorImportFileMissing, parametrization.PsiExtension));
            }

            // An existing file must carry the parametrization extension; anything else is treated
            // as a folder below.
            if (File.Exists(path))
            {
                var extension = Path.GetExtension(path);
                if (extension != null)
                {
                    // The comparison is ordinal and case-sensitive, so "x.PSI" fails when the
                    // extension is ".psi".
                    if (extension.Equals(parametrization.PsiExtension))
                    {
                        return;
                    }

                    LogAndExit(ExitArgsError, string.Format(Resources.ErrorFileIsNotPSIFile, path, parametrization.PsiExtension));
                    // Unreachable in practice because LogAndExit ends the process, but it keeps
                    // the compiler's flow analysis satisfied.
                    return;
                }
            }

            // Reached for an existing file without an extension, or for a path that is not a file,
            // so such a file is rejected as missing unless a folder of the same name exists.
            if (!Directory.Exists(path))
            {
                LogAndExit(ExitArgsError, string.Format(Resources.ErrorFileDontExist, path));
            }
        }

        /// <summary>
        /// Logs and exits apliocation
        /// </summary>
        /// <param name="exitCode">The exit code</param>
        /// <param name="message">The message</param>
        /// <param name="setting">The setting</param>
        private static void LogAndExit(int exitCode, string message, LoggerSetting setting = null)
        {
            // Only ExitOk counts as success; every other code is logged as an error and followed
            // by the termination line.
            var isError = exitCode != ExitOk;
            logger.LogMessage(
                typeof(ConsoleArgsWorker),
                isError ? LogLevel.Error : LogLevel.Info,
                message,
                setting);

            if (isError)
            {
                WriteApplicationTerminatedToLog();
            }

            // Ends the whole process immediately, so no caller code after LogAndExit runs.
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Writes the application ended to log
        /// </summary>
        private static void WriteApplicationTerminatedToLog()
        {
            logger.LogMessage(typeof(ConsoleArgsWorker), LogLevel.Error, Resources.ApplicationTerminated, new LoggerSetting(false, null));
        }
    }
}
