/*
 * Packs every file under a directory tree into one deflate-compressed file, and unpacks such a
 * file into a directory. The stream first holds a BinaryFormatter-serialized List<CompressedFile>.
 * After it come each file's raw bytes, joined in list order with no separators. Decompress depends
 * on that order and on each entry's Size to split the bytes apart again. On unpacking, a binder
 * limits which types the list may contain, and GetPathInside keeps every written path under the
 * target directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorageModules.ImportExportDll;

namespace FenteVo.PersistentStorage.ImportExport
{
	public static class FileCompressor {
		private const string SEARCH_PATTERN = "*.*";

		/// <summary>
		/// Compress a directory
		/// </summary>
		/// <param name="path">Path to directory for compression</param>
		/// <param name="filePath">Path to compressed file</param>
		public static void Compress(string path, string filePath) {
			var files =
				Directory.GetFiles(path, SEARCH_PATTERN, SearchOption.AllDirectories)
					.Select(file => new CompressedFile(new FileInfo(file), path))
					.ToList();
			using (var fs = File.Create(filePath)) {
				using (var archive = new DeflateStream(fs, CompressionMode.Compress)) {

					var bFormat = new BinaryFormatter();
					// The list has to come first, because Decompress must read it before it knows
					// how many bytes belong to each file.
					bFormat.Serialize(archive, files);
					foreach (var file in files) {
						// An empty RelativePath means the file sits directly in path.
						var fileInfo = new FileInfo(path + Path.DirectorySeparatorChar +( string.IsNullOrEmpty(file.RelativePath) ? string.Empty : (file.RelativePath + Path.DirectorySeparatorChar)) + file.FileName);
						using (FileStream fileStream = fileInfo.OpenRead()) {
							fileStream.CopyTo(archive);
						}
					}
					archive.Close();
				}
			}
		}

		/// <summary>
		/// Decompress a file from the specified path and save it to newly created directory
		/// </summary>
		/// <param name="filePath">Path to the file</param>
		/// <param name="path">Path to created directory</param>
		/// <exception cref="InvalidDataException">If file is not compress correctly</exception>
		public static void Decompress(string filePath, string path) {
			using (FileStream fileFs = File.Open(filePath, FileMode.Open, FileAccess.Read))
			using (var archive = new DeflateStream(fileFs, CompressionMode.Decompress, false))
			{
				try {
					var bFormat = new BinaryFormatter { Binder = new CompressedFileListBinder() };
					var list = (List<CompressedFile>)bFormat.Deserialize(archive);
					foreach (var file in list)
					{
						// Entries are read back to back from one stream. Each must take exactly
						// Size bytes, or every later file would start at the wrong place.
						var buffer = new byte[file.Size];
						// Read may give fewer bytes than asked, and 0 where the data end: a package
						// that ends before the entry's size is not a valid package.
						var read = 0;
						int count;
						while (read < file.Size && (count = archive.Read(buffer, read, file.Size - read)) > 0) {
							read += count;
						}
						if (read == file.Size) {
							// Both paths go through GetPathInside, so a name that resolves outside
							// path, such as ..\x, throws instead of being written.
							var directoryPath = GetPathInside(path, file.RelativePath);
							var targetFilePath = GetPathInside(path, ( string.IsNullOrEmpty(file.RelativePath) ? string.Empty : (file.RelativePath + Path.DirectorySeparatorChar)) + file.FileName);
							if (!Directory.Exists(directoryPath)) {
								Directory.CreateDirectory(directoryPath);
							}
							File.WriteAllBytes(targetFilePath, buffer);
						} else {
							throw new InvalidDataException(Resources.InvalidPackage);
						}
					}
				}
				catch (InvalidDataException) {
					// Any InvalidDataException from reading, from the binder or from GetPathInside
					// is replaced by one with the package message. Other exceptions propagate
					// unchanged.
					throw new InvalidDataException(Resources.InvalidPackage);
				}
			}
		}

		/// <summary>
		/// Example: basePath C:\out with ..\x resolves to C:\x, which does not start with C:\out\,
		/// so it throws. An empty relativePath resolves to C:\out\ itself and passes.
		/// </summary>
		private static string GetPathInside(string basePath, string relativePath) {
			// The trailing separator stops a sibling such as C:\out2 from matching the prefix
			// C:\out.
			var root = Path.GetFullPath(basePath + Path.DirectorySeparatorChar);
			var fullPath = Path.GetFullPath(basePath + Path.DirectorySeparatorChar + relativePath);
			if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase)) {
				throw new InvalidDataException(Resources.InvalidPackage);
			}
			return fullPath;
		}

		/// <summary>
		/// Accepts only the list and entry types, primitives, enums, string, DateTime, TimeSpan,
		/// Guid, decimal and arrays of these. Any other type, or one that cannot be found, throws
		/// InvalidDataException.
		/// </summary>
		private sealed class CompressedFileListBinder : SerializationBinder {
			public override Type BindToType(string assemblyName, string typeName) {
				var type = Type.GetType(typeName + ", " + assemblyName);
				if (type != null && IsAllowed(type)) {
					return type;
				}
				throw new InvalidDataException(Resources.InvalidPackage);
			}

			private static bool IsAllowed(Type type) {
				if (type.IsArray) {
					// Arrays are judged by their element type, recursively for jagged arrays.
					return IsAllowed(type.GetElementType());
				}
				return type == typeof(List<CompressedFile>) || type == typeof(CompressedFile) || type.IsPrimitive || type.IsEnum ||
					type == typeof(string) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(decimal);
			}
		}
	}
}
