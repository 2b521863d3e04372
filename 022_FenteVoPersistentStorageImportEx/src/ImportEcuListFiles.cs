/*
 * Imports ECU-related files from unpacked directories into persistent storage, using the
 * ImportItemDto registered for each CoreObjectType. The XML node lists EcuFilePath entries
 * relative to ImportFile.TempImportDir. For each directory, ContrSpec.xml is imported first when
 * any .esl, .esc or .esf file is present. Next, each ECU list is imported and its items are linked
 * to it as children, with stale links removed; only when there are no lists are loose .esf and
 * then .esc files imported. The .jpg and .png images come last. The first import that yields
 * Guid.Empty makes the whole call return false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.Library.EngineControlUnit;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.ImportExport;

namespace FenteVo.PersistentStorage.ImportExport {
	internal class ImportEcuListFiles {
		private readonly PsClient _client;
		/// <summary>
		/// Must hold Image, ConfFile, EcuList and EcuFile entries, or the indexers below throw.
		/// </summary>
		private readonly Dictionary<CoreObjectType, ImportItemDto> _importDto;
		/// <summary>
		/// Passed to every ImportThis call except the control-spec import, which always passes
		/// false.
		/// </summary>
		private readonly bool _overwriteOnlyByNewer;
		/// <summary>
		/// Copied into IsDefault of every DTO this class builds.
		/// </summary>
		private readonly bool _isLoadFromPsi;

		public const string ContrSpecFdFileName = "ContrSpec.xml";
		public const string ImageExtensionForEcu = ".jpg";
		public const string ImageExtensionForEcuNew = ".png";
		public const string ImageEcuDelimeter = "-";
		private const SearchOption ImportSearchOption = SearchOption.AllDirectories;

		internal ImportEcuListFiles(Dictionary<CoreObjectType,ImportItemDto> importDto, PsClient psClient, bool overwriteOnlyByNewer = false, bool isLoadFromPsi = false) {
			_importDto = importDto;
			_client = psClient;
			_overwriteOnlyByNewer = overwriteOnlyByNewer;
			_isLoadFromPsi = isLoadFromPsi;
		}

		internal bool ImportAllEcuFiles(XmlNode eslXmlNode) {
			// A null node, a node with another name, or one without children counts as success.
			if (eslXmlNode != null && XmlFileConsts.CheckNode(eslXmlNode, "EcuFiles") && eslXmlNode.HasChildNodes) {
				foreach (XmlNode xmlSubNode in eslXmlNode.ChildNodes) {
					// Checked before each entry, so a lost server stops the loop between
					// directories.
					if (!ImportFile.ServerRespond) {
						return false;
					}
					try {
						// Children not named EcuFilePath, or without a usable value attribute, are
						// skipped.
						if (XmlFileConsts.CheckNode(xmlSubNode, "EcuFilePath") && XmlFileConsts.AttributeIsOk(xmlSubNode.Attributes["value"])) {
							if (!ImportAllEcuFiles(Path.Combine(ImportFile.TempImportDir, xmlSubNode.Attributes["value"].Value))) {
								return false;
							}
						}
					} catch (Exception ex) {
						// Exceptions from any directory are logged and turned into false rather
						// than propagated.
						ImportUtils.LogMessage(LogLevel.Error, string.Format(Resources.ImportEcuFilesError, ex.Message));
						return false;
					}
				}
			}
			return true;
		}

		internal bool ImportAllEcuFiles(string pathToDir) {
			if (!Validation.CheckDirectoryPath(pathToDir)) {
				return false;
			}

			Guid contrSpecId;
			if (!ProcessContrSpecFile(pathToDir, out contrSpecId)) {
				return false;
			}
			
			var eslInDir = new EcuLists(pathToDir);
			for (var i = 0; i < eslInDir.Count; i++) {
				if (!ProcessEcuList(eslInDir[i])) {
					return false;
				}
			}
			// Loose .esf and .esc files are imported only when the directory holds no ECU list.
			if (eslInDir.Count == 0 && !ProcessEscEsfFiles(pathToDir)) {
				return false;
			}

			// The && short-circuits, so .png images are imported only after every .jpg succeeded.
			return ImportImages(pathToDir) && ImportImages(pathToDir, ImageExtensionForEcuNew);
		}

		private bool ImportImages(string pathToDir, string extension = ImageExtensionForEcu) {
			foreach (var imageFile in Directory.GetFiles(pathToDir, "*" + extension, SearchOption.AllDirectories)) {
				var imageFileInfo = new FileInfo(imageFile);
				if (imageFileInfo.Exists) {
					var resourceName = Path.GetFileNameWithoutExtension(imageFile);
					// The name is split at the last dash. For example, pump-front.jpg gives Name
					// pump and Description front. Because idPos must be above 0, a leading dash as
					// in -x keeps -x whole with an empty Description.
					int idPos = resourceName.LastIndexOf(ImageEcuDelimeter, StringComparison.InvariantCulture);
					var imageFits = new ImageDto() {
						FdDateCreated = imageFileInfo.CreationTime,
						FdFileName = Path.GetFileName(imageFile),
						Name = idPos > 0 ? resourceName.Substring(0, idPos) : resourceName,
						Description = idPos > 0 ? resourceName.Substring(idPos + 1) : string.Empty,
                        IsDefault = _isLoadFromPsi
					};

					if (_importDto[CoreObjectType.Image].ImportThis(imageFits,
							ImportUtils.GetFieldData(imageFile), overwriteOnlyByNewer: _overwriteOnlyByNewer) == Guid.Empty) {
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true without importing when ContrSpec.xml is absent or the tree holds no .esl,
		/// .esc or .esf file. Otherwise it succeeds only if the import yields a non-empty id.
		/// </summary>
		private bool ProcessContrSpecFile(string pathToDir, out Guid contrSpecId) {
			contrSpecId = Guid.Empty;
			var contrSpecPath = Path.Combine(pathToDir, ContrSpecFdFileName);
			if (!Validation.FileExist(contrSpecPath)) {
				return true;
			}
			
			if (!Directory.GetFiles(pathToDir, "*.esl", SearchOption.AllDirectories).Any() && 
				!Directory.GetFiles(pathToDir, "*.esc", SearchOption.AllDirectories).Any() &&
                !Directory.GetFiles(pathToDir, "*.esf", SearchOption.AllDirectories).Any()) {
				return true;
			}

			contrSpecId = ImportContrSpec(contrSpecPath);
			if (contrSpecId != Guid.Empty) {
				return true;
			}
			
			return false;
		}
		
		private bool ProcessEscEsfFiles(string pathToDir) {
			// Esf files are imported before Esc files, and Esc files are not touched if any Esf
			// import fails.
			return ProcessEcuFile(pathToDir, EcuExtensions.Esf) && ProcessEcuFile(pathToDir, EcuExtensions.Esc);
		}
		
		
		private bool ProcessEcuFile(string pathToDir, string extension) {
			// All stops at the first Guid.Empty, so files after a failure are not imported.
			return Directory.GetFiles(pathToDir, "*" + extension, SearchOption.AllDirectories).Select(ecuFilePath => new EcuFile(ecuFilePath)).
				All(ecuFile => ImportEcuFile(ecuFile) != Guid.Empty);
		}

		/// <summary>
		/// Links are reconciled as follows. Every EcuFile currently parented by the imported list
		/// is collected first. Each id imported from the list's items is then struck from that set.
		/// Whatever remains is no longer in the list and is unlinked afterwards.
		/// </summary>
		private bool ProcessEcuList(EcuList esl) {
			if (esl == null) {
				return false;
			}
			var importedListId = ImportEcuList(esl);
			if (importedListId == Guid.Empty) {
				return false;
			}

			var allEcusForEsl = _client.Select(CoreObjectType.EcuFile,
				new Func<ItemDto, bool>(x => x.Parents.ContainsKey(CoreObjectType.EcuList) && x.Parents[CoreObjectType.EcuList].Contains(importedListId))).ConvertAll(x => x as EcuFileDto);

			foreach (var esf in esl.Items) {
				var importedEcuId = ImportEcuFile(esf);

				allEcusForEsl.RemoveAll(x => x.Id == importedEcuId);

				// An item whose import returns Guid.Empty does not fail the list; it is simply
				// left unlinked.
				if ((importedEcuId != Guid.Empty) && !this.AddChildToEsl(CoreObjectType.EcuFile, importedEcuId, importedListId)) {
					return false;
				}
			}

			RemoveOldEcuLinks(allEcusForEsl, importedListId);

			return true;
		}

		private void RemoveOldEcuLinks(List<EcuFileDto> oldEcuLinks, Guid ecuListId) {
			foreach (var linkToRemove in oldEcuLinks) {
				// One DelChilds call is made per stale link.
				_client.DelChilds(CoreObjectType.EcuList, ecuListId,
					new SerializableDictionary<CoreObjectType, List<Guid>> {
						{CoreObjectType.EcuFile, new List<Guid> {linkToRemove.Id}}
					});
			}
		}

		private bool AddChildToEsl(CoreObjectType childType, Guid childId, Guid eslId) {
			// An empty child id is treated as success without calling the client.
			if (childId == Guid.Empty) {
				return true;
			}

			return _client.AddChilds(CoreObjectType.EcuList, eslId, new SerializableDictionary<CoreObjectType, List<Guid>> {{childType, new List<Guid> {childId}}});
		}

		private Guid ImportContrSpec(string path) {
			var ext = Path.GetExtension(path);
			if (!string.IsNullOrEmpty(ext)) {
				// For example, .xml becomes xml, so DefaultExtension holds the bare extension.
				ext = ext.Substring(1); // delete .
			}

			
			var contrSpec = new ConfFileDto() {
				DefaultExtension = ext, KeyName = Path.GetFileNameWithoutExtension(path), 
				GroupConfFiles = "EcuContrSpecFile",
                IsDefault = _isLoadFromPsi
			};

			return _importDto[CoreObjectType.ConfFile].ImportThis(contrSpec, ImportUtils.GetFieldData(path),
				overwriteOnlyByNewer: false);
		}

		private Guid ImportEcuList(EcuList esl) {
			var eslFits = new EcuListDto() {
				DtoFdDataVersion = esl.Version,
				EcuListName = Path.GetFileNameWithoutExtension(esl.FileName),
				EcuListType = esl.Code,
				IsDefault = _isLoadFromPsi
			};

			return
				_importDto[CoreObjectType.EcuList].ImportThis(eslFits, ImportUtils.GetFieldData(esl.FileName),
					overwriteOnlyByNewer: _overwriteOnlyByNewer);
		}

		private Guid ImportEcuFile(EcuListItem ecuFile) {
			var ecuFits = new EcuFileDto() { EcuName = ecuFile.Name, EcuDescription = ecuFile.Description };
			string extension;
			if (!string.IsNullOrEmpty((extension = Path.GetExtension(ecuFile.FullFileName)))) {
				// A case-insensitive .esc gives Esc. Any other non-empty extension gives Esf, and
				// no extension leaves the DTO's default.
				ecuFits.EcuFileFormat = extension.Equals(EcuExtensions.Esc, StringComparison.OrdinalIgnoreCase)
					? EcuFileFormat.Esc
					: EcuFileFormat.Esf;
			}
			ecuFits.EcuType = (int)ecuFile.Code;
			ecuFits.DtoFdDataVersion = ecuFile.Version;
			ecuFits.Protocol = (int)ecuFile.Protocol;
			ecuFits.EcuModules = (int)ecuFile.Type;
			ecuFits.IsDefault = _isLoadFromPsi;
			
			ecuFits.EcuFileNameWoutExtension = Path.GetFileNameWithoutExtension(ecuFile.FullFileName);
			return _importDto[CoreObjectType.EcuFile].ImportThis(ecuFits, ImportUtils.GetFieldData(ecuFile.FullFileName), overwriteOnlyByNewer: _overwriteOnlyByNewer);
		}
		
		private Guid ImportEcuFile(EcuFile ecuFile) {
			var ecuFits = new EcuFileDto() { EcuName = ecuFile.Name };
			// The format here comes from LoadFromEncrypted, not the extension. Unlike the
			// list-item overload, no description or EcuModules value is set.
			ecuFits.EcuFileFormat = ecuFile.LoadFromEncrypted ? EcuFileFormat.Esc : EcuFileFormat.Esf;
			ecuFits.EcuType = (int)ecuFile.Code;
			ecuFits.DtoFdDataVersion = ecuFile.Version;
			ecuFits.Protocol = (int)ecuFile.Protocol;
			ecuFits.IsDefault = _isLoadFromPsi;

			ecuFits.EcuFileNameWoutExtension = Path.GetFileNameWithoutExtension(ecuFile.FileName);
			return _importDto[CoreObjectType.EcuFile].ImportThis(ecuFits, ImportUtils.GetFieldData(ecuFile.FileName), overwriteOnlyByNewer: _overwriteOnlyByNewer);
		}
	}
}
