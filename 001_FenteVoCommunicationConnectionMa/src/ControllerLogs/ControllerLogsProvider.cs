/*
 * Collects controller log files into one in-memory tar archive. It checks the file operations
 * version, reads the log info file at /logs/li to get a count, then reads /logs/log00, /logs/log01
 * and so on, and packs each one under its path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Files.ICDPackage;

namespace FenteVo.Communication.ConnectionManager.ControllerLogs
{
	internal class ControllerLogsProvider
	{
		const int LogFileNameDigits = 2;

		readonly ControllerFileReader _fileReader;

		internal ControllerLogsProvider(IComObjectProvider comObjectProvider)
		{
			_fileReader = new ControllerFileReader(comObjectProvider);
		}

		internal byte[] GetLogs()
		{
			// A null version means the controller offers no file operations, so the method returns
			// null instead of raising an error.
			if (_fileReader.FileOperationsVersion == null)
				return null;

			if (_fileReader.FileOperationsVersion > ControllerFileReader.MaxSupportedFileOperationsVersion)
			{
				throw new NotSupportedException($"File operations version {_fileReader.FileOperationsVersion} is not supported. " +
				                                $"Max. supported version in communication server is {ControllerFileReader.MaxSupportedFileOperationsVersion}.");
			}

			// The log info file is read as soon as GetLogFiles runs. Each log file is read only
			// when the packager enumerates it.
			IEnumerable<(string path, byte[] data)> logs = GetLogFiles()
				.Select(file => (file.Path, file.Data));
			using (var archive = new MemoryStream())
			{
				new TarPackager().Pack(archive, logs);
				return archive.ToArray();
			}
		}

		IEnumerable<ControllerFile> GetLogFiles()
		{
			byte[] logInfo = _fileReader.ReadControllerFile("/logs/li").Data;
			// Indices are zero-padded to two digits, so index 7 becomes /logs/log07.
			return Enumerable.Range(0, GetLogFileCount(logInfo))
				.Select(logFileIndex => $"/logs/log{logFileIndex.ToString($"D{LogFileNameDigits}")}")
				.Select(_fileReader.ReadControllerFile);
		}

		static int GetLogFileCount(byte[] logInfo)
		{
			// log info file has this format:
			// {byte version}{ushort number of files}

			byte version = logInfo[0];
			if (version > 0)
				throw new NotSupportedException($"Version {version} of log info file is not supported.");

			// Bytes 1 and 2 of the log info file hold the file count as a UInt16 in the machine's
			// byte order.
			ushort logFileCount = BitConverter.ToUInt16(logInfo, startIndex: 1);

			if (logFileCount == 0)
				throw new ConnectionException(InternalError.InvalidResponse) { Reason = "Log info contains no log files." };

			// Two digits allow 10^2 = 100 names, log00 to log99. A count of 100 passes because the
			// indices stop at 99, while 101 would need a three-digit name and is rejected.
			int maxLogFileCountDueToDigits = (int)Math.Pow(10, LogFileNameDigits);
			if (logFileCount > maxLogFileCountDueToDigits)
			{
				throw new ConnectionException(InternalError.InvalidResponse)
				{
					Reason = $"Log info contains {logFileCount} log files but max. {maxLogFileCountDueToDigits} is supported due to log file name format."
				};
			}

			return logFileCount;
		}
	}
}
