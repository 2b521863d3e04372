/*
 * Imports image folders described by an XML Images node. Each ImageFile child carries Parameter
 * children giving Path (relative to ImportFile.TempImportDir), Type (an ImageUseTypes value) and
 * an optional FileExtension. Every matching file in that folder, including subfolders, is stored
 * as a unique ImageDto of that type. ImportFile.ServerRespond is checked before each folder, and
 * an exception aborts the whole import at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport {
	internal class ImportImages
	{
		private readonly Dictionary<CoreObjectType, ImportItemDto> _importDto;
		private readonly bool _overwriteOnlyByNewer;
        private readonly bool _isLoadFromPsi;
		private const SearchOption ImportSearchOption = SearchOption.AllDirectories;

		internal ImportImages(Dictionary<CoreObjectType, ImportItemDto> importDto, bool overwriteOnlyByNewer = false, bool isLoadFromPsi = false) {
			_importDto = importDto;
			_overwriteOnlyByNewer = overwriteOnlyByNewer;
		    _isLoadFromPsi = isLoadFromPsi;
		}

		internal bool ImportAllImageFiles(XmlNode eslXmlNode) {
	        bool result = true;
			// A null node, one with another name, or one without children yields true.
			if (eslXmlNode != null && XmlFileConsts.CheckNode(eslXmlNode, "Images") && eslXmlNode.HasChildNodes) {
				
					foreach (XmlNode xmlSubNode in eslXmlNode.ChildNodes) {
						if (!ImportFile.ServerRespond)
						{
							return false;
						}
						try {
							// Every folder is imported; a failure in any folder fails the whole import.
							result &= ImportImagesInOneFolder(xmlSubNode);
						}
						catch (Exception ex) {
							// Unlike a false result, an exception stops the loop, so later folders
							// are not imported.
							ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportImagesError, ex.Message));
							return false;
						}
					}
			}
			return result;
		}

		private bool ImportImagesInOneFolder(XmlNode imageXmlDirectory) {
			// Any child that is not a non-empty ImageFile node returns false, which fails the
			// whole import.
			if (imageXmlDirectory != null && XmlFileConsts.CheckNode(imageXmlDirectory, "ImageFile") && imageXmlDirectory.HasChildNodes) {
				string pathToImageDirectory = null;
				ImageUseTypes? imageType = null;
				string fileExtension = null;
				foreach (XmlNode xmlSubNode in imageXmlDirectory.ChildNodes) {
					// When a parameter name repeats, the later value wins.
					if (XmlFileConsts.CheckNode(xmlSubNode, "Parameter") && XmlFileConsts.AttributeIsOk(xmlSubNode.Attributes["value"])) {
						var attributeName = xmlSubNode.Attributes["name"].Value;
						var attributeValue = xmlSubNode.Attributes["value"].Value;

						if (attributeName.Equals("Path", StringComparison.InvariantCultureIgnoreCase)) {
							pathToImageDirectory = Path.Combine(ImportFile.TempImportDir, attributeValue);
						}
						else if (attributeName.Equals("Type", StringComparison.InvariantCultureIgnoreCase)) {
							var param = attributeValue; 
							// imageType is set only through this callback, so it stays null if
							// SetEnum never invokes it.
							Validation.SetEnum<ImageUseTypes>(value => imageType = value, param);
						}
                        else if (attributeName.Equals("FileExtension", StringComparison.InvariantCultureIgnoreCase)) {
                            fileExtension = attributeValue;
                        }
						else {
							// Unknown parameter names are logged as warnings but do not fail the
							// folder.
							ImportUtils.LogMessage(LogLevel.Warning, Resources.ImportImageBadParameterError);
						}
					}
				}
				// Path and Type are required and the directory must exist; FileExtension is
				// optional.
				if (pathToImageDirectory == null || !imageType.HasValue || !Directory.Exists(pathToImageDirectory)) {
					ImportUtils.LogMessage(LogLevel.Error, Resources.ImportImageMissingParameterError);
					return false;
				}

				return ImportSpecificImages(pathToImageDirectory, imageType.Value, fileExtension);
			}
			return false;
		}

        private bool ImportSpecificImages(string directoryPath, ImageUseTypes imageType, string fileExtension)
        {
			// A null fileExtension makes the pattern *, which imports every file in the tree.
			foreach (var imageFile in Directory.GetFiles(directoryPath, "*" + fileExtension, SearchOption.AllDirectories)) {
				var imageFileInfo = new FileInfo(imageFile);
				if (imageFileInfo.Exists) {
					var resourceName = Path.GetFileNameWithoutExtension(imageFile);
					// Name and Description both take the file name without its extension. For
					// example, logo.png gives logo for both.
					var imageFits = new ImageDto() {
						FdDateCreated = imageFileInfo.CreationTime,
						FdFileName = Path.GetFileName(imageFile),
						Name = resourceName,
						Description = resourceName,
                        IsDefault = _isLoadFromPsi,
                        IsUnique = true,
					};
					imageFits.ImageType = imageType;
					if (_importDto[CoreObjectType.Image].ImportThis(imageFits,
							ImportUtils.GetFieldData(imageFile), overwriteOnlyByNewer: _overwriteOnlyByNewer) == Guid.Empty) {
						// The first failed import ends the folder, and the remaining files are not
						// imported.
						return false;
					}
				}
			}
			return true;
		}
	}
}
