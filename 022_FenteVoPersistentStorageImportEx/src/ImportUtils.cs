/*
 * Static helpers shared by the importers. They log through a replaceable logger, read field data
 * files with paths kept inside the temporary import directory, and build a storage path under the
 * suite's documents folder. They also copy a file or directory tree over an existing target.
 * PreparePath and IsInsideImportDir read ImportFile.TempImportDir on every call.
 */
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;

namespace FenteVo.PersistentStorage.ImportExport
{
    public static class ImportUtils
    {
        /// <summary>
        /// While this is null, LogMessage drops every message.
        /// </summary>
        public static ILogger MessageLogger { get; set; }

        internal static void LogMessage(LogLevel level, string message, bool logTime = true, Color? textColor = null)
        {
            MessageLogger?.LogMessage(typeof(ImportUtils), level, message, new LoggerSetting(logTime, textColor));
        }

        /// <summary>
        /// Returns null after logging when the path is refused or fails Validation.CheckFilePath.
        /// Otherwise it reads the whole file into memory; read errors are not caught here.
        /// </summary>
        internal static byte[] GetFieldData(string expansionPath, bool fullPath = false)
        {
            var path = PreparePath(expansionPath, fullPath);
            if (path == null || !Validation.CheckFilePath(path))
            {
                LogMessage(LogLevel.Error, string.Format(Resources.EntityPathNotValid, expansionPath));
                return null;
            }

            return File.ReadAllBytes(path);
        }

        /// <summary>
        /// Example: "fd/a.bin" becomes TempImportDir/fd/a.bin, while "../a.bin" resolves outside
        /// and gives null. A rooted path inside the directory passes the first test; Path.Combine
        /// then returns it unchanged, so it is checked again and returned.
        /// </summary>
        internal static string PreparePath(string originalPath, bool fullPath = false)
        {
            // Unless fullPath is set, only paths inside the temporary import directory are allowed:
            // relative ones are resolved under it, and full ones must lie in it.
            if (!fullPath && Path.IsPathRooted(originalPath) && !IsInsideImportDir(originalPath))
            {
                LogMessage(LogLevel.Error, string.Format(Resources.EntityPathRelative, originalPath));
                return null;
            }
            else if (!fullPath)
            {
                var combined = Path.Combine(ImportFile.TempImportDir, originalPath);
                if (!IsInsideImportDir(combined))
                {
                    LogMessage(LogLevel.Error, string.Format(Resources.EntityPathNotValid, originalPath));
                    return null;
                }

                return combined;
            }

            return originalPath;
        }

        /// <summary>
        /// An empty TempImportDir means the working folder, and the added trailing separator keeps
        /// a sibling directory that only shares the prefix from matching.
        /// </summary>
        private static bool IsInsideImportDir(string path)
        {
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(ImportFile.TempImportDir) ? "." : ImportFile.TempImportDir);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                baseDir += Path.DirectorySeparatorChar;
            }

            return Path.GetFullPath(path).StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        internal static string PathToStoreFdOutsidePs(string originalPath, string specificDir)
        {
            // Trailing separators are trimmed so that GetFileName yields the last folder name:
            // C:\data\fd\ gives fd, which is placed under specificDir in the documents folder.
            var trimEnd = originalPath.TrimEnd(Path.DirectorySeparatorChar);
            var path = Path.GetFileName(trimEnd);

            // Off Windows the system has no common documents folder: the suite's folder is then
            // taken in the working folder.
            return Path.GetFullPath(Path.Combine(Paths.GetFenteVoPcSuiteDocumentsDir(), specificDir, path));
        }

        /// <summary>
        /// Both paths must be non-empty and rooted. A file source is copied over the target after
        /// its folder is created. A directory source first replaces any existing target directory
        /// entirely, so no stale files remain, and is then copied recursively. A missing source or
        /// any exception is logged and returns false.
        /// </summary>
        internal static bool RemoveDirAndCopy(string sourcePath, string targetPath)
        {
            if (string.IsNullOrEmpty(sourcePath) || string.IsNullOrEmpty(targetPath) || !Path.IsPathRooted(sourcePath) || !Path.IsPathRooted(targetPath))
            {
                LogMessage(LogLevel.Error, string.Format(Resources.ErrorCopyOperationWrongInput, sourcePath, targetPath), true);
                return false;
            }

            try
            {
                LogMessage(LogLevel.Info, string.Format(Resources.CopyDataInformationMessage, targetPath), true);
                if (File.Exists(sourcePath))
                {
                    var targetDir = Path.GetDirectoryName(targetPath);
                    if (!string.IsNullOrEmpty(targetDir))
                    {
                        Directory.CreateDirectory(targetDir);
                    }
                    File.Copy(sourcePath, targetPath, true);
                    return true;
                }
                else if (Directory.Exists(sourcePath))
                {
                    if (Directory.Exists(targetPath))
                    {
                        Directory.Delete(targetPath, true);
                    }

                    PathCopy(sourcePath, targetPath);
                    return true;
                }
                else
                {
                    LogMessage(LogLevel.Error, string.Format(Resources.ErrorCopyOperationWrongSourcePath, sourcePath));
                }
            }
            catch (Exception e)
            {
                LogMessage(LogLevel.Error, string.Format(Resources.ErrorCopyOperationException, e.Message));
            }

            return false;
        }

        /// <summary>
        /// Copies files before subdirectories, overwrites existing target files and recurses depth
        /// first; a missing source directory returns silently without creating the target.
        /// </summary>
        internal static void PathCopy(string sourceDir, string targetDir)
        {
            if (!Directory.Exists(sourceDir))
            {
                return;
            }

            Directory.CreateDirectory(targetDir);
            foreach (var file in Directory.GetFiles(sourceDir))
            {
                if (!string.IsNullOrEmpty(file))
                {
                    File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
                }
            }
            foreach (var directory in Directory.GetDirectories(sourceDir))
            {
                if (!string.IsNullOrEmpty(directory))
                {
                    PathCopy(directory, Path.Combine(targetDir, Path.GetFileName(directory)));
                }
            }
        }
    }
}
