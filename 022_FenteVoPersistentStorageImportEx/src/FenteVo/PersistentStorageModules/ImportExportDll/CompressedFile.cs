/*
 * Records a file's name, its size in bytes and its directory path relative to a base directory, in
 * a serializable form.
 */
using System;
using System.IO;

namespace FenteVo.PersistentStorageModules.ImportExportDll
{
    [Serializable]
    internal class CompressedFile
    {
        #region Properties

        public string FileName { get; private set; }
        public string RelativePath { get; private set; }
        public int Size { get; private set; }

        #endregion

        #region Constructor

        public CompressedFile(FileInfo fileInfo, string baseDirPath)
        {
            FileName = fileInfo.Name;
            // FileInfo.Length is a long, and the cast narrows it to int.
            Size = (int)fileInfo.Length;

            // Put all path except current folder name
            if ((fileInfo.DirectoryName != null) && (baseDirPath != null) &&
                (fileInfo.DirectoryName.Length > baseDirPath.Length) &&
                (fileInfo.DirectoryName.IndexOf(baseDirPath, StringComparison.Ordinal) != -1))
            {
                // For example, base C:\data and directory C:\data\sub\x give \sub\x, keeping the
                // leading separator; a directory equal to the base gives an empty path.
                RelativePath = fileInfo.DirectoryName.Substring(baseDirPath.Length);
            }
            else
            {
                RelativePath = string.Empty;
            }
        }

        #endregion
    }
}
