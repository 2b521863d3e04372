/*
 * Immutable pair of a controller file path and an array copy of its contents.
 */
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Communication.ConnectionManager.ControllerLogs
{
	internal class ControllerFile
	{
		internal string Path { get; }
		internal byte[] Data { get; }

		internal ControllerFile(string path, IEnumerable<byte> data)
		{
			Path = path;
			Data = data.ToArray();
		}
	}
}
