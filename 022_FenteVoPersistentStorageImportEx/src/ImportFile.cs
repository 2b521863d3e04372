namespace FenteVo.PersistentStorage.ImportExport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Controller.Common;
    using GlobalShared;
    using PersistentStorage.Logging;
    using PersistentStorage.PSClient;
    using PersistentStorage.PSClient.Exceptions;
    using PersistentStorage.PSClient.Exceptions.IndividualTypes;
    using PersistentStorageModules.Dto;

    /// <summary>
    /// Represents an Import File. Every xml with import definitions (importFile or if is set SERVICE_IMPORT_FILE_REGEX (in app.config) as many files as patters say is one import file.
    /// </summary>
    public class ImportFile : IDisposable
    {
        private readonly PsClient _client;
        private readonly bool _clientWasCreatedInside;
        private bool _disposed;

        internal bool IsLoadFromPsi { get; private set; }

        /// <summary>
        /// Temporary directory where is export file extracted.
        /// </summary>
        private readonly string _tempImportDir;

        /// <summary>
        /// Temp directory used by actual importer
        /// </summary>
        public static string TempImportDir
        {
            get
            {
                // The directory is created on first access. The field is assigned before the
                // nested TempImportDir read, so that read returns at once.
                if (string.IsNullOrEmpty(_tempDirectoryForWorkedPsi))
                {
                    _tempDirectoryForWorkedPsi = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    Directory.CreateDirectory(TempImportDir);
                }

                return _tempDirectoryForWorkedPsi;
            }
        }

        /// <summary>
        /// Temp directory used by actual importer
        /// </summary>
        private static string _tempDirectoryForWorkedPsi;

        /// <summary>
        /// Informs if class ImportFile have Server behind or not
        /// </summary>
        internal static bool ServerRespond { get; private set; }

        /// <summary>
        /// Actual information about . It is assigned to this inner object on startup.
        /// </summary>
        public List<Dictionary<int, LinkStructure>> LinksInfoList { get; }
        private Dictionary<int, LinkStructure> _linksInfo;

        /// <summary>
        /// Importers by core object type.
        /// </summary>
        internal readonly Dictionary<CoreObjectType, Entities.ImportItemDto> ImportDto = new Dictionary<CoreObjectType, Entities.ImportItemDto>();

        private static void Client_ServerNotRespondes()
        {
            ServerRespond = false;
            ImportUtils.LogMessage(LogLevel.Error, Properties.Resources.ImportServerNotRespond);
        }

        /// <summary>
        /// Initializes class imports and sets direktory
        /// </summary>
        /// <param name="importFile">path to import file or temporary directory which was setted</param>
        /// <param name="client">client with which was communicated, when in other project user want to use client that was set for internal use</param>
        public ImportFile(string importFile, PsClient client = null)
        {
            IsLoadFromPsi = false;
            if (!string.IsNullOrEmpty(importFile))
            {
                // An existing directory is used as it is; any other path is decompressed into a
                // new random folder under the system temp path.
                _tempImportDir = Unpack(importFile);

                SetTempDirOnActualImporter();
            }

            _client = client;
            // ServerRespond is static and reset by every new instance, nested imports included.
            ServerRespond = true;
            _linksInfo = new Dictionary<int, LinkStructure>();
            LinksInfoList = new List<Dictionary<int, LinkStructure>>();

            // Only a client created here gets the not-responding handler and is disposed by this
            // instance. A caller's client stays open for the caller.
            if (_client == null)
            {
                _client = new PsClient();
                _client.ServerNotRespondes += Client_ServerNotRespondes;
                _clientWasCreatedInside = true;
            }

            PrepareCollection();
        }

        /// <summary>
        /// Remove directory where imported data were unpackage
        /// </summary>
        /// <returns>True if task was successful, false in other situations</returns>
        public bool CleanTemp()
        {
            try
            {
                // Deletes whatever folder the shared temp path points at, recursively. Any failure
                // returns false instead of throwing.
                var dir = new DirectoryInfo(TempImportDir);
                dir.Delete(true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets archive via decryption and uncompressing it in the temporary directory.
        /// </summary>
        private string Unpack(string importFile)
        {
            if (string.IsNullOrEmpty(importFile))
            {
                return string.Empty;
            }

            var checkDir = new DirectoryInfo(importFile);
            if (checkDir.Exists)
            {
                //no all we just need to retur folder path (in full: curves, help and manuals are copied from it)
                return checkDir.FullName;
            }

            // Set only for package files, not for folders, which decides both what ImportXmls
            // reads and whether the temp folder is deleted afterwards.
            IsLoadFromPsi = true;
            LogUnpackingPsi(importFile);

            string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            FileCompressor.Decompress(importFile, tempDir);
            return tempDir;
        }

        private static void LogUnpackingPsi(string psiFilePath)
        {
            // For example, with a temp path of C:\Temp\, the file C:\Temp\abc\inner.psi becomes
            // "abc\inner.psi" and then "inner.psi", logged as an inner package. A path outside
            // temp is logged in full as a top-level package.
            var path = psiFilePath.Replace(Path.GetTempPath(), string.Empty);

            if (psiFilePath.Length > path.Length)
            {
                //it is in the temp, so is inner
                var innerStarts = path.IndexOf(Path.DirectorySeparatorChar) + 1;

                //remove temp part so only psi ends no other level will be shown
                if (path.Length > innerStarts)
                {
                    path = path.Substring(innerStarts);
                }
            }

            if (path.Length < psiFilePath.Length)
            {
                // An empty line separates an inner package from earlier output in the log.
                ImportUtils.LogMessage(LogLevel.Debug, string.Empty, false, MessageColor.Package);
            }
            ImportUtils.LogMessage(LogLevel.Debug, string.Format(path.Length < psiFilePath.Length
                ? Properties.Resources.LogUnpackInnerPackageName
                : Properties.Resources.LogUnpackPackageName, path), true, MessageColor.Package);
        }

        /// <summary>
        /// Prepares collection of importers.
        /// </summary>
        private void PrepareCollection()
        {
            // TransformId is passed as a delegate so importers resolve inner ids through the link
            // map of this instance while they import.
            AddOneImporter(new Entities.ImportGroup(_client, TransformId));
            AddOneImporter(new Entities.ImportArchive(_client, TransformId));
            AddOneImporter(new Entities.ImportAstArchive(_client, TransformId));
            AddOneImporter(new Entities.ImportConfFile(_client, TransformId));
            AddOneImporter(new Entities.ImportConnection(_client, TransformId));
            AddOneImporter(new Entities.ImportController(_client, TransformId));
            AddOneImporter(new Entities.ImportControlWindow(_client, TransformId));
            AddOneImporter(new Entities.ImportCurves(_client, TransformId));
            AddOneImporter(new Entities.ImportDictionary(_client, TransformId));
            AddOneImporter(new Entities.ImportEcuFile(_client, TransformId));
            AddOneImporter(new Entities.ImportFirmware(_client, TransformId));
            AddOneImporter(new Entities.ImportGeneralFile(_client, TransformId));
            AddOneImporter(new Entities.ImportGraphicFont(_client, TransformId));
            AddOneImporter(new Entities.ImportHelp(_client, TransformId));
            AddOneImporter(new Entities.ImportHmiProject(_client, TransformId));
            AddOneImporter(new Entities.ImportImage(_client, TransformId));
            AddOneImporter(new Entities.ImportManual(_client, TransformId));
            AddOneImporter(new Entities.ImportPassword(_client, TransformId));
            AddOneImporter(new Entities.ImportQuickConnection(_client, TransformId));
            AddOneImporter(new Entities.ImportStyle(_client, TransformId));
            AddOneImporter(new Entities.ImportTemplate(_client, TransformId));
            AddOneImporter(new Entities.ImportClone(_client, TransformId));
            AddOneImporter(new Entities.ImportTranslationUi(_client, TransformId));
            AddOneImporter(new Entities.ImportFont(_client, TransformId));
            AddOneImporter(new Entities.ImportEcuList(_client, TransformId));
            AddOneImporter(new Entities.ImportFwModule(_client, TransformId));
            AddOneImporter(new Entities.ImportFwExtras(_client, TransformId));
            AddOneImporter(new Entities.ImportBufferedArchive(_client, TransformId));
        }

        /// <summary>
        /// Adds one importer to the collection.
        /// </summary>
        /// <param name="importer">Importer for one Dto Item</param>
        private void AddOneImporter(Entities.ImportItemDto importer)
        {
            var key = importer.GetItemType();
            // Each object type must have exactly one importer; a second registration throws.
            if (ImportDto.ContainsKey(key))
            {
                throw new ArgumentException();
            }

            ImportDto.Add(key, importer);
        }

        ~ImportFile()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (!_disposed)
            {
                // A client passed in by the caller is never disposed here.
                if (_client != null && _clientWasCreatedInside)
                {
                    _client.Dispose();
                }

                ImportDto?.Clear();

                _linksInfo?.Clear();
                LinksInfoList?.Clear();

                GC.SuppressFinalize(this);
                _disposed = true;
            }
        }

        /// <summary>
        /// Check of the allowed object types in import file
        /// </summary>
        /// <param name="allowedTypes">Collection of objects types which are allowed in the file</param>
        /// <returns>Return false if import file contains prohibited object types </returns>
        public bool CheckAllowedTypes(SerializableDictionary<CoreObjectType, int> allowedTypes, out SerializableDictionary<CoreObjectType, int> containTypes)
        {
            containTypes = new SerializableDictionary<CoreObjectType, int>();
            if (allowedTypes == null || allowedTypes.Count == 0)
            {
                return true;
            }

            // TempImportDir is the shared static, so this scans whichever folder was set last; the
            // constructor points it at this instance's folder when a path was given. The caller's
            // allowedTypes is changed in place: each found entity uses up one allowance and a type
            // whose count reaches zero is removed. For example, {Archive: 2} with three archive
            // entities returns false at the third.
            foreach (string xmlFile in Directory.GetFiles(TempImportDir, "*.xml", SearchOption.TopDirectoryOnly))
            {
                XmlDocument xmldoc = LoadXmlAndConvertExceptions(xmlFile);

                try
                {
                    // An xml file with no Entities element makes the whole check fail, and the
                    // scan stops at the first failing file, so containTypes then holds only what
                    // was counted so far.
                    var entitiesNode = xmldoc.GetElementsByTagName("Entities").Item(0);
                    if (entitiesNode != null)
                    {
                        foreach (var entity in entitiesNode.ChildNodes)
                        {
                            CoreObjectType type;
                            // GetCoreType's result is not checked, so an unmatched name leaves
                            // type at its default and is judged by whether that default is
                            // allowed.
                            XmlFileConsts.GetCoreType(((XmlNode) entity).Attributes["name"].Value, out type);

                            //Unknow object type is prohibited
                            if (!allowedTypes.ContainsKey(type))
                            {
                                return false;
                            }

                            //0 is infinity
                            if (allowedTypes[type] != 0)
                            {
                                if (allowedTypes[type] == 1)
                                {
                                    allowedTypes.Remove(type);
                                }
                                else
                                {
                                    allowedTypes[type]--;
                                }
                            }

                            //just count all types (overview)
                            if (containTypes.ContainsKey(type))
                            {
                                containTypes[type]++;
                            }
                            else
                            {
                                containTypes.Add(type, 1);
                            }
                        }
                    }
                    else
                    {
                        //missed element
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    ImportUtils.LogMessage(LogLevel.Error, ex.Message);
                    throw new ImportXmlFileProcessingPSException(ex, xmlFile);
                }
            }

            return true;
        }

        #region Import (all) core object types

        /// <summary>
        /// Imports all entities.
        /// </summary>
        /// <returns>True if the import was successful.</returns>
        public bool Import(bool overwriteOnlyByNewer = false)
        {
            var importEsl = new ImportEcuListFiles(ImportDto, _client, overwriteOnlyByNewer, IsLoadFromPsi);
            var importImages = new ImportImages(ImportDto, overwriteOnlyByNewer, IsLoadFromPsi);
            var importCurves = new ImportCurveFiles(ImportDto, overwriteOnlyByNewer, IsLoadFromPsi);
            var importTemplates = new ImportTemplates(ImportDto, _client, overwriteOnlyByNewer, IsLoadFromPsi);

            // The static temp folder is shared by all instances, and nested imports repoint it at
            // their own unpacked folders. Each step therefore resets it to this instance's folder
            // before using TempImportDir.
            SetTempDirOnActualImporter();

            var exceptionsBuffer = new ExceptionsBuffer();

            var impOk = ImportXmls(importEsl, importImages, importCurves, importTemplates, exceptionsBuffer);              
            // Nested packages are imported only if every top-level xml succeeded; the && skips
            // them otherwise.
            impOk = impOk && ImportInnerPsi(exceptionsBuffer);

            //import eslfiles if single psi, otherwise clean ecm files
            if (!IsLoadFromPsi)
            {
                // ImportInnerPsi has just run nested imports that moved the shared temp folder, so
                // it is restored before scanning for device files.
                SetTempDirOnActualImporter();
                impOk = impOk && importEsl.ImportAllEcuFiles(TempImportDir);
            }
            else
            {
                //little clean up on done
                SetTempDirOnActualImporter();
                // Only an unpacked package folder is deleted here. A folder passed in directly
                // belongs to the caller and is left in place.
                CleanTemp();
            }

            // Collected failures are raised only after the import steps and cleanup have run, so
            // the temp folder is removed even when errors were buffered.
            exceptionsBuffer.ThrowIfNotEmpty();

            return impOk;
        }

        private void SetTempDirOnActualImporter()
        {
            _tempDirectoryForWorkedPsi = _tempImportDir;
        }

        /// <summary>
        /// Import xml element.
        /// </summary>
        /// <returns>True if import was successful.</returns>
        private bool ImportXmls(ImportEcuListFiles importEsl, ImportImages importImages, ImportCurveFiles importCurves, ImportTemplates importTemplates, ExceptionsBuffer exceptionsBuffer)
        {
            bool retVal = true;
            foreach (string xmlFile in Directory.GetFiles(TempImportDir, "*.xml", SearchOption.TopDirectoryOnly))
            {
                // ServerRespond is static and set to false by the client's ServerNotRespondes
                // handler, so a lost server stops all remaining files.
                if (!ServerRespond)
                {
                    return false;
                }

                try
                {
                    var loadOk = true;
                    XmlDocument xmldoc = LoadXmlAndConvertExceptions(xmlFile);
                    ImportUtils.LogMessage(LogLevel.Debug, string.Format(Properties.Resources.ImportFileLoadOK, xmlFile));

                    // Settings and entities are read only from unpacked packages. A plain folder
                    // supplies only device files, images, curves and templates.
                    if (IsLoadFromPsi)
                    {
                        loadOk = ImportSettingsManager(xmldoc.GetElementsByTagName("SettingsManager").Item(0), xmlFile, exceptionsBuffer);
                        loadOk = loadOk && ImportEntities(xmldoc.GetElementsByTagName("Entities").Item(0), xmlFile, exceptionsBuffer);
                    }


                    // The && chain stops this file at its first failed step. A failed file is
                    // recorded and the loop continues, while an exception ends the whole loop.
                    loadOk = loadOk && importEsl.ImportAllEcuFiles(xmldoc.GetElementsByTagName("EcuFiles").Item(0));
                    loadOk = loadOk && importImages.ImportAllImageFiles(xmldoc.GetElementsByTagName("Images").Item(0));
                    loadOk = loadOk && importCurves.ImportAllCurveFiles(xmldoc.GetElementsByTagName("Curves").Item(0));
                    loadOk = loadOk && importTemplates.ImportAllTemplateFiles(xmldoc.GetElementsByTagName("Templates").Item(0));

                    retVal &= loadOk;

                    if (!loadOk)
                    {
                        var message = string.Format(Properties.Resources.ImportFileNotCompletedError, xmlFile);
                        ImportUtils.LogMessage(LogLevel.Error, message);
                        exceptionsBuffer.Add(new ImportXmlFileProcessingPSException(message, xmlFile));
                    }
                }
                catch (PSClient.Exceptions.PSException pse)
                {
                    exceptionsBuffer.Add(pse);
                    return false;
                }
                catch (Exception ex)
                {
                    ImportUtils.LogMessage(LogLevel.Error, string.Format(Properties.Resources.ImportFileError, xmlFile, ex.Message));
                    exceptionsBuffer.Add(new ImportXmlFileProcessingPSException(ex, xmlFile));
                    return false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Import inside psi pakages
        /// </summary>
        private bool ImportInnerPsi(ExceptionsBuffer exceptionsBuffer)
        {
            // The search covers all subfolders. Each nested package is imported with this client
            // and disposed afterwards. The first nested failure stops the remaining packages, and
            // its collected exceptions are merged into this buffer.
            foreach (string innerPackFile in Directory.GetFiles(TempImportDir, "*" + _client.PsParametrization.PsiExtension, SearchOption.AllDirectories))
            {

                bool loadOk;
                // The client is passed in, so the nested instance does not dispose it and its
                // ServerNotRespondes handler is not subscribed again.
                using (var innerImport = new ImportFile(innerPackFile, _client))
                {
                    try
                    {
                        loadOk = innerImport.Import();
                    }
                    catch (AggregatePSException ae)
                    {
                        exceptionsBuffer.AddRange(ae);
                        loadOk = false;
                    }
                }

                if (!loadOk)
                {
                    return false;
                }
            }

            return true;
        }

        #endregion Import (all) core object types

        public Guid ImportArchive(string archivePath, byte type, SerializableDictionary<CoreObjectType, List<Guid>> parents = null, BuildTypes buildType = BuildTypes.None)
        {
            if (!Entities.Validation.FileExist(archivePath))
            {
                return Guid.Empty;
            }

            // The extension is lowercased and its dot removed, so "Pack.ZIP" is looked up as
            // "zip".
            var supportedCtrls = ControllerArchiveExtensions.GetControllerTypeByExtension(Path.GetExtension(archivePath).ToLowerInvariant().Replace(".", ""));
            ArchiveDto archive = new ArchiveDto(Guid.NewGuid()) { ControllerType = type, Name = Path.GetFileNameWithoutExtension(archivePath), BuildType = buildType };

            // A type of 0 skips the controller check. Otherwise the type must be one of the
            // controllers supported for that extension.
            if (supportedCtrls == null || (type != 0 && (supportedCtrls.Select(x => (byte)x).All(x => x != type))))
                return Guid.Empty;

            byte[] content = File.ReadAllBytes(archivePath);
            if(_client.Add(CoreObjectType.Archive, archive, parents, content))
            {
                return archive.Id;
            }
            // Guid.Empty means the file is missing, not supported, or the server refused to add
            // it.
            return Guid.Empty;
        }

        /// <summary>
        /// Imports SettingsManager.
        /// </summary>
        /// <param name="settingsManagerNode">Settings manager <see cref="XmlNode"/></param>
        /// <returns>True if import was successful.</returns>
        private bool ImportSettingsManager(XmlNode settingsManagerNode, string xmlFile, ExceptionsBuffer exceptionsBuffer)
        {
            if (settingsManagerNode != null && XmlFileConsts.CheckNode(settingsManagerNode, "SettingsManager") && settingsManagerNode.HasChildNodes)
            {
                var importSettings = new ImportSettings(_client);

                foreach (XmlNode node in settingsManagerNode.ChildNodes)
                {
                    if (!ServerRespond)
                    {
                        return false;
                    }

                    try
                    {
                        var updateOnly = false;
                        // An onlyUpdate value that cannot be parsed leaves updateOnly false.
                        if (node.Attributes != null && XmlFileConsts.AttributeIsOk(node.Attributes["onlyUpdate"]))
                        {
                            bool.TryParse(node.Attributes["onlyUpdate"].Value, out updateOnly);
                        }

                        importSettings.ImportThisSettings(node, updateOnly);
                    }
                    catch (Exception ex)
                    {
                        ImportUtils.LogMessage(LogLevel.Warning, string.Format(Properties.Resources.ImportSettingsError, ex.Message));
                        exceptionsBuffer.Add(new ImportXmlFileProcessingPSException(ex, xmlFile));
                        // The first failing settings node stops the rest of the SettingsManager
                        // element.
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Imports Entities.
        /// </summary>
        /// <param name="entitiesNode">Entity <see cref="XmlNode"/>.</param>
        /// <returns>True if import was successful.</returns>
        private bool ImportEntities(XmlNode entitiesNode, string xmlFile, ExceptionsBuffer exceptionsBuffer)
        {
            if (entitiesNode != null && XmlFileConsts.CheckNode(entitiesNode, "Entities") && entitiesNode.HasChildNodes)
            {
                // The link map is rebuilt for each Entities element, so inner ids resolve only
                // inside one xml file. An entity's own entry is added only after its ImportThis
                // returns, so TransformId can resolve only entities listed earlier in the same
                // file.
                _linksInfo = new Dictionary<int, LinkStructure>();
                var counter = -1;

                foreach (XmlNode node in entitiesNode.ChildNodes)
                {
                    if (!ServerRespond)
                    {
                        return false;
                    }

                    try
                    {
                        if (XmlFileConsts.CheckNodeAndName(node, "Entity"))
                        {
                            // A malformed version string makes Version.Parse throw, which the
                            // catch below turns into a failure for the whole file.
                            var version = XmlFileConsts.AttributeIsOk(node.Attributes["version"]) ? Version.Parse(node.Attributes["version"].Value) : null;

                            CoreObjectType type;
                            if (XmlFileConsts.GetCoreType(node.Attributes["name"].Value, out type) && ImportDto.ContainsKey(type))
                            {
                                // A version newer than MaxAllowedVersion is recorded as an error,
                                // but the loop goes on with the next entity instead of stopping
                                // the file.
                                if (version != null && version.CompareTo(XmlFileConsts.MaxAllowedVersion) > 0)
                                {
                                    var message = string.Format(Properties.Resources.ImportVersionNotSupported,
                                        XmlFileConsts.MaxAllowedVersion, xmlFile);
                                    ImportUtils.LogMessage(LogLevel.Error, message);
                                    exceptionsBuffer.Add(new ImportObjectVersionNotSupportedPSException(message, version, XmlFileConsts.MaxAllowedVersion, xmlFile));
                                }
                                else
                                {
                                    bool onlyContainsRemoveMatchInside;
                                    var containsRemoveMatch = RemoveEntityMatch(node, type, out onlyContainsRemoveMatchInside);

                                    if (onlyContainsRemoveMatchInside)
                                    {
                                        //when entity was remove but for so logic reason are there some valide
                                        continue;
                                    }

                                    // RemoveEntityMatch has already taken the Match element out of
                                    // the node, so the importer never sees it. containsRemoveMatch
                                    // is true only when the delete succeeded.
                                    var result = ImportDto[type].ImportThis(node, containsRemoveMatch);

                                    if (result == Guid.Empty)
                                    {
                                        var message = string.Format(Properties.Resources.ImportEntityError, type, xmlFile);
                                        ImportUtils.LogMessage(LogLevel.Error, message);
                                        exceptionsBuffer.Add(new ImportEntityPSException(message, type, xmlFile));
                                    }
                                    else
                                    {
                                        if (XmlFileConsts.AttributeIsOk(node.Attributes["id"]) && int.TryParse(node.Attributes["id"].Value, out var id))
                                        {
                                            // With a duplicate id, the first mapping is kept and
                                            // later entities with that id cannot be referenced.
                                            if (_linksInfo.ContainsKey(id))
                                            {
                                                ImportUtils.LogMessage(LogLevel.Warning, string.Format(Properties.Resources.ImportInnerIdDuplicate, id, xmlFile));
                                            }
                                            else
                                            {
                                                _linksInfo.Add(id, new LinkStructure { ID = result, Type = type });
                                            }

                                        }
                                        else
                                        {
                                            // Entities without a usable id get keys -1, -2, -3...
                                            // so they never collide with each other, and their
                                            // results are still kept in LinksInfoList.
                                            _linksInfo.Add(counter--, new LinkStructure { ID = result, Type = type });
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Unknown types, and types with no registered importer, are
                                // skipped with a warning and do not fail the file.
                                ImportUtils.LogMessage(LogLevel.Warning, string.Format(Properties.Resources.ImportTypeUnknown, node.Attributes["name"].Value, xmlFile));
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception stops the rest of this Entities element, and its link map
                        // is then not added to LinksInfoList.
                        ImportUtils.LogMessage(LogLevel.Warning, string.Format(Properties.Resources.ImportEntitiesError, ex.Message));
                        exceptionsBuffer.Add(new ImportXmlFileProcessingPSException(ex, xmlFile));
                        return false;
                    }
                }

                // The finished map is kept so the links of every imported file remain available
                // after the next file replaces _linksInfo.
                LinksInfoList.Add(_linksInfo);
            }

            return true;
        }

        /// <summary>
        /// When in the xml entity contain match element if removeEntity is true , check is on the match element to search if is that element in ps and then to remove it.
        /// </summary>
        /// <param name="node">Xml node of entity</param>
        /// <param name="type">Type of entity</param>
        /// <param name="onlyContainsRemoveMatchInside">True if entity contains only Match element</param>
        /// <returns>True is removeEntity attribute is true and inside remove entity node is Match element, false in all other cases</returns>
        private bool RemoveEntityMatch(XmlNode node, CoreObjectType type, out bool onlyContainsRemoveMatchInside)
        {
            var removeEntity = false;
            onlyContainsRemoveMatchInside = false;

            if (XmlFileConsts.AttributeIsOk(node.Attributes["removeEntity"]) &&
                bool.TryParse(node.Attributes["removeEntity"].Value, out removeEntity) && removeEntity)
            {
                var match = node.SelectSingleNode("Match");

                if (match?.ChildNodes.Count > 0)
                {
                    // The entity is deleted only when Match has child criteria; an empty or
                    // missing Match makes removeEntity false.
                    removeEntity = ImportDto[type].DeleteThis(match);
                }
                else
                {
                    removeEntity = false;
                }

                //remove match from entity and check if there is something else to preper deleted file
                if (match != null)
                {
                    // Match is removed from the DOM so that the following import does not treat it
                    // as entity content.
                    node.RemoveChild(match);
                }

                onlyContainsRemoveMatchInside = node.ChildNodes.Cast<XmlNode>().All(innerNode => !XmlFileConsts.CheckNodeAndName(node, "Entity") || XmlFileConsts.CheckNodeAndName(node, "Match"));
            }

            return removeEntity;
        }

        /// <summary>
        /// Ride all ids from one specific entity and return the guids which define them.
        /// </summary>
        /// <param name="innerIds">List of inner ids to one entity (connection or archive)</param>
        /// <returns>List of guids to that entity</returns>
        public SerializableDictionary<CoreObjectType, List<Guid>> TransformId(List<int> innerIds)
        {
            var dto = new SerializableDictionary<CoreObjectType, List<Guid>>();
            if (innerIds == null || innerIds.Count == 0)
            {
                // Empty or missing input gives null, not an empty dictionary.
                return null;
            }

            foreach (var id in innerIds)
            {
                if (!_linksInfo.ContainsKey(id))
                {
                    ImportUtils.LogMessage(LogLevel.Warning, Properties.Resources.ImportTransformIdError);
                    // One unresolved id discards the whole result and returns null, so the
                    // importer gets no links at all.
                    return null;
                }

                if (!dto.ContainsKey(_linksInfo[id].Type))
                {
                    dto.Add(_linksInfo[id].Type, new List<Guid>());
                }

                // Guids are grouped by object type. For example, ids [1, 2] with 1 mapped to
                // connection A and 2 to archive B give {Connection: [A], Archive: [B]}.
                dto[_linksInfo[id].Type].Add(_linksInfo[id].ID);
            }
            return dto;
        }

        /// <summary>
        /// Loads the xml document from string and convert xml reader exceptions to other exceptions that can be called from WCF wchich restrict.
        /// </summary>
        /// <param name="filename">Path to xml file</param>
        /// <returns>Xml document (same as before XmlDocument().Load)</returns>
        /// <exception cref="ImportFileLoadingXmlFormatPSException">The way that XmlReaderSettings can be called through WCF has wide restrictions but PS process is too long to delivery this messages to user, with help of this method is this error solved.</exception>
        /// <exception cref="ImportFileLoadingPSException">Process exception not classify by string filename</exception>
        private static XmlDocument LoadXmlAndConvertExceptions(string filename)
        {
            try
            {
                var xmldoc = new XmlDocument();
                xmldoc.Load(filename);
                return xmldoc;
            }
            catch (XmlException xe)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Properties.Resources.ImportFileLoadingXmlFormatError, filename));
                throw new ImportFileLoadingXmlFormatPSException(xe, filename);
            }
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Error, string.Format(Properties.Resources.ImportFileLoadingError, filename));
                throw new ImportFileLoadingPSException(ex, filename);
            }

        }

        #region Easy way how import one type item with data

        /// <summary>
        /// Import every of bufferd items with dto importer
        /// </summary>
        /// <param name="type"> which importer will by used</param>
        /// <param name="items">Dictionary of FenteVo objects with Itemdto class + data for transfer per when binary data are needed (as not declaration of class ItemDto but as value in the dictionary)</param>
        public void ImportItems<T>(CoreObjectType type, Dictionary<T, byte[]> items) where T: ItemDto
        {
            // type must be one of the types registered in PrepareCollection, otherwise the indexer
            // throws KeyNotFoundException. The Guid returned by each import is not collected.
            foreach (KeyValuePair<T, byte[]> item in items)
            {
                ImportDto[type].ImportThis(item.Key, item.Value);
            }
        }
        #endregion
    }
}
