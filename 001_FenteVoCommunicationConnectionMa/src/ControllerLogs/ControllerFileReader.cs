/*
 * Reads a controller file by writing a file-operation request that names the path, then reading
 * the file data object. The two calls must run in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.Communication.Core;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;

namespace FenteVo.Communication.ConnectionManager.ControllerLogs
{
	internal class ControllerFileReader
	{
		public const byte MaxSupportedFileOperationsVersion = 0;

		readonly IComObjectProvider _comObjectProvider;

		public byte? FileOperationsVersion { get; }

		internal ControllerFileReader(IComObjectProvider comObjectProvider)
		{
			_comObjectProvider = comObjectProvider;
			// This is null when the controller lacks the file operation object. Single throws if
			// that object is not exactly one byte.
			FileOperationsVersion = _comObjectProvider.ReadObjectIfExists(CommunicationObject.FileOperation)?.Single();
		}

		public ControllerFile ReadControllerFile(string path)
		{
			_comObjectProvider.WriteObject(CommunicationObject.FileOperation, GetFileOperationData(path));
			byte[] fileData = _comObjectProvider.ReadObject(CommunicationObject.FileData);

			return new ControllerFile(path, fileData);
		}

		IEnumerable<byte> GetFileOperationData(string path)
		{
			// The request holds the version byte, then the byte 1, then the path in ASCII. Value
			// throws when the version is null, so callers must check it first.
			return new byte[] { FileOperationsVersion.Value } // required for all communication objects
				.Concat((byte)1)
				.Concat(System.Text.Encoding.ASCII.GetBytes(path));
		}
	}
}
