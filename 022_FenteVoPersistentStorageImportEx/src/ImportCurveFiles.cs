/*
 * Imports curve files from an unpacked import package, driven by an XML "Curves" node whose
 * children describe one folder each. Each "CurveFile" folder node is read for its Parameter
 * children (path, curve type, extension, version, target path), and its path is resolved under
 * ImportFile.TempImportDir and rejected if it leads outside it. Every matching file below that
 * folder, subfolders included, becomes a CurvesDto that is handed to the Curve import item with
 * the file's data. ImportFile.ServerRespond is checked before each folder, and a false result from
 * any step is reported to the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.ImportExport.Entities;

namespace FenteVo.PersistentStorage.ImportExport
{
    internal class ImportCurveFiles
    {
        #region Fields

        /// <summary>
        /// Subfolders are searched too, which is why the stored relative paths keep the levels
        /// below each folder.
        /// </summary>
        private const SearchOption ImportSearchOption = SearchOption.AllDirectories;

        /// <summary>
        /// Must hold a CoreObjectType.Curve entry, since the import indexes it directly for every
        /// file.
        /// </summary>
        private readonly Dictionary<CoreObjectType, ImportItemDto> _importDto;
        private readonly bool _overwriteOnlyByNewer;
        /// <summary>
        /// Copied into IsDefault of every imported curve DTO.
        /// </summary>
        private readonly bool _isLoadFromPsi;

        #endregion

        internal ImportCurveFiles(Dictionary<CoreObjectType, ImportItemDto> importDto, bool overwriteOnlyByNewer = false, bool isLoadFromPsi = false)
        {
            _importDto = importDto;
            _overwriteOnlyByNewer = overwriteOnlyByNewer;
            _isLoadFromPsi = isLoadFromPsi;
        }

        #region Import

        /// <summary>
        /// Returns true when the node is null, is not a Curves node or has no children. It returns
        /// false as soon as the server stops responding or a folder throws, and folders imported
        /// before that stay imported.
        /// </summary>
        internal bool ImportAllCurveFiles(XmlNode eslXmlNode)
        {
            bool result = true;
            if (eslXmlNode != null)
            {
                if (!XmlFileConsts.CheckNode(eslXmlNode, "Curves") || !eslXmlNode.HasChildNodes) //Nothing to import here
                {
                    return true;
                }
                foreach (XmlNode fileDirectoryNode in eslXmlNode.ChildNodes)
                {
                    // Checked before every folder, so a lost server stops the loop between
                    // folders.
                    if (!ImportFile.ServerRespond)
                    {
                        return false;
                    }
                    try
                    {
                        // Every folder is imported and any failure is kept in result. A failed
                        // folder in the middle does not stop the loop.
                        result = ImportCurvesInOneFolder(fileDirectoryNode) && result;
                    }
                    catch (Exception ex)
                    {
                        // An exception aborts the remaining folders, unlike a false result from a
                        // folder, which only marks the overall result.
                        ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportCurvesError, ex.Message));
                        return false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A node that is not a non-empty CurveFile node is skipped as success. The folder fails
        /// when its path, type or version is missing, or when the path is not an existing directory
        /// inside the temp import directory.
        /// </summary>
        private bool ImportCurvesInOneFolder(XmlNode curveXmlDirectory)
        {
            if (curveXmlDirectory == null || !XmlFileConsts.CheckNode(curveXmlDirectory, "CurveFile") || !curveXmlDirectory.HasChildNodes)
            {
                return true;
            }

            string specificCurvesPath = null;
            string relativePath = null;
            CurveTypes? curveType = null;
            string fileExtension = null;
            Version curveVersion = null;
            string fileTargetPath = null;

            foreach (XmlNode parameter in curveXmlDirectory.ChildNodes)
            {
                //Get specific curves type properties (required to import curves)
                if (XmlFileConsts.CheckNode(parameter, "Parameter") && XmlFileConsts.AttributeIsOk(parameter.Attributes["value"]))
                {
                    // Names are matched case-insensitively, and a repeated parameter overwrites
                    // the earlier value.
                    string paramName = parameter.Attributes["name"].Value;
                    string paramValue = parameter.Attributes["value"].Value;

                    if (paramName.Equals("Path", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => relativePath = x, paramValue);
                        // Path.Combine returns relativePath unchanged when it is rooted, and
                        // parent segments such as ..\x can resolve outside the temp directory; the
                        // check below rejects both.
                        specificCurvesPath = Path.Combine(ImportFile.TempImportDir, relativePath);
                        if (!IsInsideDirectory(specificCurvesPath, ImportFile.TempImportDir))
                        {
                            // A null path makes the folder fail with the missing-parameter error
                            // below.
                            specificCurvesPath = null;
                        }
                    }
                    else if (paramName.Equals("Type", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetEnum<CurveTypes>(x => curveType = x, paramValue);
                    }
                    else if (paramName.Equals("FileExtension", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => fileExtension = x, paramValue);
                    }
                    else if (paramName.Equals("FilesVersion", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => curveVersion = x, paramValue);
                    }
                    else if (paramName.Equals("FdFileSystemPath", StringComparison.InvariantCultureIgnoreCase))
                    {
                        Validation.SetValue(x => fileTargetPath = x, paramValue);
                    }
                    else
                    {
                        ImportUtils.LogMessage(LogLevel.Warning ,Resources.ImportCurveBadParameterError);
                    }
                }
            }
            // FileExtension and FdFileSystemPath are optional and may stay null.
            if (specificCurvesPath == null || curveType == null || !Directory.Exists(specificCurvesPath) || curveVersion == null)
            {
                ImportUtils.LogMessage(LogLevel.Error, Resources.ImportCurveMissingParameterError);
                return false;
            }

            return ImportSpecificCurves(specificCurvesPath, curveType.Value, curveVersion, relativePath, fileExtension, fileTargetPath);
        }

        /// <summary>
        /// Both paths are made absolute, trailing separators are trimmed and one separator is
        /// appended. This stops C:\tmp from matching C:\tmp2\x while still accepting C:\tmp itself
        /// and anything below it. The comparison ignores case, and an empty base means the current
        /// directory.
        /// </summary>
        private static bool IsInsideDirectory(string path, string baseDir)
        {
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).TrimEnd(separators) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path).TrimEnd(separators) + Path.DirectorySeparatorChar;
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        private bool ImportSpecificCurves(string directoryPath, CurveTypes curveType, Version curveVersion, string relativePath, string fileExtension = null, string fileTargetPath = null)
        {
            // With a null extension the pattern is "*", matching every file.
            string[] files = Directory.GetFiles(directoryPath, "*" + fileExtension, ImportSearchOption);

            foreach (string point in files)
            {
                FileInfo fileInfo = new FileInfo(point);
                // Files that no longer exist after the listing are skipped.
                if (fileInfo.Exists)
                {
                    var name = Path.GetFileNameWithoutExtension(point);
                    var file = Path.GetFileName(point) ?? string.Empty;
                    // For the stored path, directory T\curves, relativePath curves and file
                    // T\curves\a\c1.crv give the remainder a\c1.crv and so curves\a\c1.crv.
                    var curvesDto = new CurvesDto
                    {
                        FdDateCreated = fileInfo.CreationTime,
                        DtoFdDataVersion = curveVersion,
                        Name = name,
                        IsDefault = _isLoadFromPsi,
                        IsUnique = true,
                        CurveType = curveType
                    };
                    // The stored path is relative to the package root: the folder's relative path
                    // plus the file's path inside that folder, so subdirectory levels are kept.
                    _importDto[CoreObjectType.Curve].ProcessesForFieldData(curvesDto, Path.Combine(relativePath, point.Substring(directoryPath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)));
                    // When a target path is given, only the file name is appended to it, so the
                    // subfolder levels are not kept there.
                    if (fileTargetPath != null)
                    {
                        _importDto[CoreObjectType.Curve].ProcessesForFdFileSystemPath(curvesDto, Path.Combine(fileTargetPath, file));
                    }

                    // Guid.Empty from ImportThis counts as failure and stops the remaining files
                    // of this folder; files already imported stay imported.
                    if (_importDto[CoreObjectType.Curve].ImportThis(curvesDto, ImportUtils.GetFieldData(point, true), null, false, _overwriteOnlyByNewer) == Guid.Empty)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }
}
