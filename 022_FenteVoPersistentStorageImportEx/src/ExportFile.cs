/*
 * Builds an export package from persistent-storage items and settings: the Prepare methods load
 * items through the PsClient, wrap each in a type-specific ExportItemDto and insert it into
 * PreparedExportObjects in parent-before-child, depth-first order. Each Guid gets a small
 * sequential inner id, which the XML uses for parent links and which names each item's field-data
 * folder. Save then drops links to parents that were not exported, writes field data and note
 * attachments into a random temp directory, builds the PersistentStorageData XML and either
 * compresses the temp directory into the target file or writes a lone XML. SaveArchives and
 * SaveFieldDataToTemp instead write archive or field data directly as plain files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using FenteVo.Controller.Common;
using FenteVo.PersistentStorage.ImportExport.Entities;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorage.PSClient.Exceptions;
using FenteVo.PersistentStorage.PSClient.Exceptions.IndividualTypes;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport
{
    public class ExportFile
    {
        /// <summary>
        /// Used for every read of items, settings and note data; it is also passed to each export
        /// DTO's constructor.
        /// </summary>
        private readonly PsClient _psClient;

        private readonly string _dirPath;
        private readonly string _fdFileName;

        private readonly XmlDocument _xmlDocument;
        private readonly XmlNode _entitiesNode;
        private readonly XmlNode _settingManagerNode;

        /// <summary>
        /// Registry that maps each Guid to its inner id; the list position plus one is the inner
        /// id.
        /// </summary>
        private readonly List<GuidId> _itemIds;
        /// <summary>
        /// Setting ids already written, so repeated PrepareSettingObject calls for the same id add
        /// no second Settings node.
        /// </summary>
        private readonly List<string> _exportedSettingsItemIds;
        private readonly string _tempExportDir;
        /// <summary>
        /// Maps a parent inner id (0 for items without parents) to the inner ids of its children in
        /// the order they were inserted; GetInsertIndex reads and extends it.
        /// </summary>
        private readonly Dictionary<int, List<int>> _siblingsDictionary = new Dictionary<int, List<int>>();

        /// <summary>
        /// Export DTO class per object type; MakeExportItemDto instantiates these, so a type
        /// missing here cannot be exported.
        /// </summary>
        internal Dictionary<CoreObjectType, Type> ExportDto { get; private set; }

        public List<ExportItemDto> PreparedExportObjects { get; }

        /// <summary>
        /// The constructor builds the type map first and then creates the XML container nodes,
        /// which are attached to a root only in Save.
        /// </summary>
        public ExportFile(PsClient psClient, string dirPath, string fdFileName = "export")
        {
            _psClient = psClient;
            _dirPath = dirPath;
            _fdFileName = fdFileName;

            PrepareCollection();

            _xmlDocument = new XmlDocument();
            _entitiesNode = _xmlDocument.CreateElement("Entities");
            _settingManagerNode = _xmlDocument.CreateElement("SettingsManager");

            _itemIds = new List<GuidId>();
            PreparedExportObjects = new List<ExportItemDto>();
            _exportedSettingsItemIds = new List<string>();

            // A random folder under the system temp path; the trailing separator lets later code
            // append names with plain concatenation, as in _tempExportDir + "settings".
            _tempExportDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()) + Path.DirectorySeparatorChar;
            try
            {
                // Because the path ends in a separator, GetDirectoryName returns the folder
                // itself, so this creates the temp folder.
                Directory.CreateDirectory(Path.GetDirectoryName(_tempExportDir));
            }
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                throw new ExportCreatingTempDirectoryPSException(ex, _tempExportDir);
            }
        }

        /// <summary>
        /// An empty Guid means every item of the type; otherwise only that one item. Returns true
        /// only if at least one item was newly inserted, and false when loading fails.
        /// </summary>
        public bool PrepareExportObject(CoreObjectType type, bool addChilds = false, Guid itemId = new Guid())
        {
            var result = false;
            var items = new List<ItemDto>();
            try
            {
                if (itemId == new Guid())
                {
                    items.AddRange(((List<object>) _psClient.SelectAll(type)).Cast<ItemDto>());
                }
                else
                {
                    var singleItem = _psClient.GetSingle(type, itemId) as ItemDto;
                    if (singleItem != null)
                    {
                        items.Add(singleItem);
                    }
                    else
                    {
                        ImportUtils.LogMessage(LogLevel.Warning, Properties.Resources.CannotLoadDataFromPs);
                        return false;
                    }
                }

            }
            catch (Exception)
            {
                ImportUtils.LogMessage(LogLevel.Warning, Properties.Resources.CannotLoadDataFromPs);
                return false;
            }

            // Items that fail to convert to an export DTO are skipped, while the rest of the batch
            // continues.
            foreach (var item in items)
            {
                var itemToAdd = MakeExportItemDto(type, item.Id);
                if (itemToAdd == null) continue;
                var parents = itemToAdd.Entity.Parents;

                foreach (var parentGroup in parents)
                {
                    foreach (var parentId in parentGroup.Value)
                    {
                        // A parent in the same loaded batch is inserted before its child so that
                        // it already has a position and an inner id; AddToPrepared rejects it
                        // later when the loop reaches it as an item.
                        if (items.Any(x => x.Id.Equals(parentId)))
                        {
                            var parentToAdd = MakeExportItemDto(type, items.First(x => x.Id.Equals(parentId)).Id);
                            if (parentToAdd != null)
                                AddToPrepared(parentToAdd);
                        }
                    }
                }

                // An item that is already prepared returns false here and does not count toward
                // the result.
                if (AddToPrepared(itemToAdd))
                {
                    result = true;
                };

                // Children are added even for an item that was already prepared, so a second call
                // with addChilds set can still pull in children.
                if (addChilds)
                {
                    AddChilds(itemToAdd.Entity);
                }
            }

            return result;
        }

        /// <summary>
        /// Every enum value is tried with children included; types without a DTO or whose loading
        /// fails just add nothing.
        /// </summary>
        public bool PrepareExportObjectAll()
        {
            var result = false;

            foreach (CoreObjectType type in Enum.GetValues(typeof(CoreObjectType)))
            {
                if (PrepareExportObject(type, true))
                    result = true;
            }

            return result;
        }

        /// <summary>
        /// Matches on the DTO's reported type and reports whether anything was removed.
        /// </summary>
        public bool RemoveFromPreparedByType(CoreObjectType type)
        {
            return PreparedExportObjects.RemoveAll(x => x.GetItemType().Equals(type)) > 0;
        }

        /// <summary>
        /// Without an itemId every setting id of the product is exported, and the method returns
        /// false if that id list can't be fetched. Returns true if at least one setting was added.
        /// File-write errors are collected and thrown together after all ids were handled.
        /// </summary>
        public bool PrepareSettingObject(Guid productGuid, string itemId = null)
        {
            var result = false;
            List<string> settingsIds;
            if (string.IsNullOrEmpty(itemId))
            {
                var res = _psClient.GetSettingsItemIds(out settingsIds, productGuid);
                if (res != true) return false;
            }
            else
            {
                settingsIds = new List<string> { itemId };
            }
            var exceptionsBuffer = new ExceptionsBuffer();
            foreach (var currentItemId in settingsIds)
            {
                // Skipping ids that were already exported keeps each setting id to a single node
                // across calls.
                if (_exportedSettingsItemIds.Contains(currentItemId)) continue;
                var settingsNode = _xmlDocument.CreateElement("Settings");
                settingsNode.AppendChild(ExportItemDto.GetParameter(_xmlDocument, "ItemId", currentItemId));
                settingsNode.AppendChild(ExportItemDto.GetParameter(_xmlDocument, "ProductGuid", productGuid.ToString()));

                byte[] dataBytes;
                if (_psClient.GetByteArraySettings(out dataBytes, currentItemId, productGuid))
                {
                    string rndName = Path.GetRandomFileName();
                    // The XML stores the path relative to the package root, matching the file
                    // written below into the temp settings folder.
                    settingsNode.AppendChild(ExportItemDto.GetParameter(_xmlDocument, "FieldData", Path.Combine("settings", rndName)));
                    result = true;
                    _exportedSettingsItemIds.Add(currentItemId);

                    string fileName = Path.Combine(_tempExportDir + "settings", rndName);

                    try
                    {
                        Directory.CreateDirectory(_tempExportDir + "settings");
                        File.WriteAllBytes(fileName, dataBytes);
                    }
                    catch (Exception ex)
                    {
                        ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                        exceptionsBuffer.Add(new ExportSavingFilePSException(ex, ExportFileKind.Setting, fileName));
                    }

                }
                else
                {
                    string settingValue;
                    // Strings are only tried when no byte data was returned; an empty or missing
                    // string skips this id and the remaining ids are still processed.
                    _psClient.GetStringSettings(out settingValue, currentItemId, productGuid);

                    if (!string.IsNullOrEmpty(settingValue))
                    {
                        settingsNode.AppendChild(ExportItemDto.GetParameter(_xmlDocument, "ItemValue", settingValue));
                        result = true;
                        _exportedSettingsItemIds.Add(currentItemId);
                    }
                    else
                        continue;
                }

                // Only reached when byte or string data was found, because the empty-string case
                // continues before this point.
                _settingManagerNode.AppendChild(settingsNode);
            }
            // Throws at most once, after every id was processed, if any settings file could not be
            // written.
            exceptionsBuffer.ThrowIfNotEmpty();
            return result;
        }

        /// <summary>
        /// Recursively adds the whole subtree below parent, one level per call. Children may be of
        /// any type, because each child group is keyed by its CoreObjectType.
        /// </summary>
        private void AddChilds(ItemDto parent)
        {
            var toAdd = new List<ExportItemDto>();
            foreach (var childGroup in parent.Childs)
            {
                // MakeExportItemDto returns null when construction fails; such items are left
                // out of the batch.
                toAdd.AddRange(childGroup.Value.Select(childGuid => MakeExportItemDto(childGroup.Key, childGuid)).Where(x => x != null));
            }

            foreach (var item in toAdd)
            {
                foreach (var parentGroup in item.Entity.Parents)
                {
                    foreach (var parentId in parentGroup.Value)
                    {
                        // A parent that is a sibling in this batch is inserted first, the same
                        // rule as in PrepareExportObject.
                        if (toAdd.Any(x => x.Entity.Id.Equals(parentId)))
                        {
                            var toAddParent = toAdd.First(x => x.Entity.Id.Equals(parentId));
                            AddToPrepared(toAddParent);
                        }
                    }
                }

                // AddToPrepared sets InnerId, so a nonzero value means this instance was already
                // passed there above as another child's parent.
                if (item.InnerId == 0)
                {
                    AddToPrepared(item);
                }
            }

            // Recursion runs after the whole level is inserted, so grandchildren are placed
            // relative to parents that are already in the list.
            foreach (var exportItemDto in toAdd)
            {
                if (exportItemDto.Entity.Childs.Count > 0)
                {
                    AddChilds(exportItemDto.Entity);
                }
            }
            
        }

        /// <summary>
        /// Each export DTO type is constructed from (PsClient, Guid). A type missing from ExportDto
        /// or a failing constructor gets logged and returns null.
        /// </summary>
        private ExportItemDto MakeExportItemDto(CoreObjectType type, Guid guid)
        {
            try
            {
                return (ExportItemDto)Activator.CreateInstance(ExportDto[type], _psClient, guid);
            }
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Assigns the inner id, rejects duplicates by inner id and records the parents' inner ids.
        /// Parents that were never seen also get new inner ids here; RemoveBrokenRelationships
        /// drops those links before saving if the parent never gets exported.
        /// </summary>
        private bool AddToPrepared(ExportItemDto itemEntity)
        {
            itemEntity.InnerId = GetIdByItemId(itemEntity.Entity.Id);

            if (PreparedExportObjects.Any(x => x.InnerId.Equals(itemEntity.InnerId)))
                return false;

            foreach (var parentGroup in itemEntity.Entity.Parents)
            {
                foreach (var parentId in parentGroup.Value)
                {
                    var parentInnerId = GetIdByItemId(parentId);
                    itemEntity.ParentsIds.Add(parentInnerId);
                }
            }

            PreparedExportObjects.Insert(GetInsertIndex(itemEntity), itemEntity);
            return true;
        }

        /// <summary>
        /// Follows the last-inserted child chain down from lastInnerIndex to the deepest last
        /// descendant. ttl caps the depth at the number of prepared items, and a ttl of 0 returns
        /// the start unchanged.
        /// </summary>
        private int RecursiveFindLastChild(int ttl, int lastInnerIndex)
        {
            if (ttl <= 0 || !_siblingsDictionary.ContainsKey(lastInnerIndex))
                return lastInnerIndex;
            return RecursiveFindLastChild(--ttl, _siblingsDictionary[lastInnerIndex].Last());
        }

        /// <summary>
        /// Returns the most recently added sibling under the same parent whose inner id is lower
        /// than innerIndex, or null if there is none.
        /// </summary>
        private int? FindClosestSibling(int parentInnerIndex, int innerIndex)
        {
            if (_siblingsDictionary.ContainsKey(parentInnerIndex))
            {
                var siblingList = _siblingsDictionary[parentInnerIndex];

                for (var i = siblingList.Count - 1; i >= 0; i--)
                {
                    if (siblingList[i] < innerIndex)
                        return siblingList[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Puts the item right after the last descendant of its closest earlier sibling, or right
        /// after its parent, which gives depth-first order. For example, insert group 1 (no
        /// parent), controller 2 under 1, archive 3 under 2, then controller 4 under 1: 1 lands at
        /// index 0, 2 and 3 follow their parents, and for 4 the closest sibling 2 leads down to 3,
        /// so 4 goes at index 3.
        /// </summary>
        private int GetInsertIndex(ExportItemDto itemEntity)
        {
            // With several parents the highest inner id decides the position. Items without
            // parents use 0, which GetIdByItemId never hands out, so all such items share the
            // siblings list under key 0.
            var parentInnerId = itemEntity.ParentsIds.DefaultIfEmpty(0).Max();

            var lastInnerIndex = FindClosestSibling(parentInnerId, itemEntity.InnerId) ?? parentInnerId;
            var lastItemInnerIndex = RecursiveFindLastChild(PreparedExportObjects.Count, lastInnerIndex);

            if (!_siblingsDictionary.ContainsKey(parentInnerId))
            {
                _siblingsDictionary.Add(parentInnerId, new List<int>{itemEntity.InnerId});
            }
            else
            {
                _siblingsDictionary[parentInnerId].Add(itemEntity.InnerId);
            }

            // An item without parents whose anchor isn't in the list gets index -1 + 1 = 0, the
            // front. An item with parents whose anchor is missing is appended at the end.
            var lastExportItemIndex = PreparedExportObjects.FindIndex(x => x.InnerId == lastItemInnerIndex);
            if (lastExportItemIndex == -1 && itemEntity.ParentsIds.Count > 0)
                lastExportItemIndex = PreparedExportObjects.Count - 1;

            return lastExportItemIndex + 1;
        }

        /// <summary>
        /// The steps run in a fixed order: unexported parent links are dropped, then files are
        /// written, XML is built, and the package is written. Errors are collected and thrown after
        /// the temp folder is deleted; otherwise it returns true.
        /// </summary>
        public bool Save(bool saveAccessCodes = false, bool saveSensitiveInfo = false, bool withFieldData = true, bool saveOnlyXml = false)
        {
            // Must run before MakeEntitiesNode, so the XML references only parents that are inside
            // this export.
            RemoveBrokenRelationships();
            var exceptionsBuffer = new ExceptionsBuffer();
            try
            {
                SavePreparedObjectsData(withFieldData, exceptionsBuffer);

                MakeEntitiesNode(saveAccessCodes, saveSensitiveInfo, withFieldData);

                var mainNode = _xmlDocument.CreateElement("PersistentStorageData");
                mainNode.AppendChild(_entitiesNode);
                mainNode.AppendChild(_settingManagerNode);

                _xmlDocument.AppendChild(mainNode);

                // A single buffered archive with saveOnlyXml set and no field data is written as
                // bare fdFileName.xml into the target directory, with no compression.
                if (saveOnlyXml && !withFieldData && 
                    PreparedExportObjects.Count == 1 && 
                    PreparedExportObjects[0] is ExportBufferedArchiveDto)
                    SaveXmlDocument(_dirPath); 
                else
                {
                    SaveXmlDocument(_tempExportDir);

                    // The XML and every data folder in the temp directory are packed into a file
                    // named fdFileName inside the target directory.
                    FileCompressor.Compress(_tempExportDir, _dirPath + Path.DirectorySeparatorChar + _fdFileName);
                }
            }                                                                      
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                exceptionsBuffer.Add(new ExportSavingPSException(ex));
            }
            finally
            {
                // Runs after both success and failure, which also removes settings files and field
                // data written before Save.
                Directory.Delete(Path.GetDirectoryName(_tempExportDir), true);
            }
            exceptionsBuffer.ThrowIfNotEmpty();
            return true;
        }

        private void SaveXmlDocument(string pathToDir)
        {
            // FileMode.Create overwrites an existing XML of the same name.
            using (var fs = new FileStream(Path.Combine(pathToDir, _fdFileName + ".xml"), FileMode.Create))
            {
                _xmlDocument.Save(fs);
                fs.Close();
            }
        }

        /// <summary>
        /// Each item's files go into a temp subfolder named after its inner id, so files of items
        /// with the same data name can't collide. Write errors are buffered per file and the loop
        /// continues.
        /// </summary>
        private void SavePreparedObjectsData(bool withFieldData, ExceptionsBuffer exceptionsBuffer)
        {
            foreach (var item in PreparedExportObjects)
            {
                var dirName = Path.Combine((_tempExportDir), item.InnerId.ToString()) + Path.DirectorySeparatorChar;

                if (withFieldData)
                {
                    var dataBytes = item.GetFieldData();
                    var dataFile = item.GetFieldDataAsFile();
                    var fileName = item.GetFieldDataName();

                    // In-memory bytes win over a source file path; without a name or any data the
                    // item writes its own data through SaveSpecialFdHere.
                    if (!string.IsNullOrEmpty(fileName) && (dataBytes != null || dataFile != null))
                    {
                        var filePath = Path.Combine(dirName, fileName);
                        try
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(dirName));

                            if (dataBytes != null)
                            {
                                File.WriteAllBytes(filePath, dataBytes);
                            }
                            else
                            {
                                File.Copy(dataFile, filePath, true);
                            }
                        }
                        catch (Exception ex)
                        {
                            ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                            exceptionsBuffer.Add(new ExportSavingFilePSException(ex, ExportFileKind.Fd, filePath));
                        }
                    }
                    else
                    {
                        item.SaveSpecialFdHere(dirName);
                    }
                }

                if (item.Notes != null && item.Notes.Count > 0)
                {
                    foreach (var note in item.Notes)
                    {
                        if (note.AdditionalDataList == null) continue;

                        foreach (var additionalData in note.AdditionalDataList)
                        {
                            // A blank attachment name is replaced with a new Guid. This runs
                            // before MakeEntitiesNode, so the note already holds that name when
                            // the entity nodes are built.
                            if (string.IsNullOrEmpty(additionalData.Name))
                                additionalData.Name = Guid.NewGuid().ToString();

                            byte[] dataBytes;

                            // Attachments whose raw data can't be fetched are skipped silently.
                            if (_psClient.GetNotesRawData(additionalData.Data, out dataBytes) && dataBytes != null)
                            {
                                var dirNameAddData = _tempExportDir + item.InnerId + Path.DirectorySeparatorChar + "additionalData" + Path.DirectorySeparatorChar;
                                var filePath = dirNameAddData + additionalData.Name + additionalData.DefaultExtension;

                                try
                                {
                                    Directory.CreateDirectory(Path.GetDirectoryName(dirNameAddData));
                                    File.WriteAllBytes(filePath, dataBytes);
                                }
                                catch (Exception ex)
                                {
                                    ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                                    exceptionsBuffer.Add(new ExportSavingFilePSException(ex, ExportFileKind.Fd, filePath));
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes archive files straight into the target directory, not into the package. An
        /// unprepared archive is prepared first: an AST archive through its top group or controller
        /// with children, any other archive alone. PSExceptions are collected and rethrown; any
        /// other exception is logged and gives false.
        /// </summary>
        public bool SaveArchives(ItemDto archiveItemDto, CoreObjectType archiveType, string archivFdFileName = null)
        {
            if (archiveItemDto == null)
                return false;

            if (!PreparedExportObjects.Any(x => x.InnerId.Equals(GetIdByItemId(archiveItemDto.Id))))
            {
                if (archiveType.Equals(CoreObjectType.AstArchive))
                {
                    AddAstParentToPrepared(archiveItemDto as AstArchiveDto);
                }
                else
                {
                    PrepareExportObject(CoreObjectType.Archive, false, archiveItemDto.Id);
                }
            }

            var exceptionsBuffer = new ExceptionsBuffer();
            try
            {
                // First throws if preparing did not add the archive; the general catch below then
                // turns that into false.
                var exportArchive =
                    PreparedExportObjects.First(x => x.InnerId.Equals(GetIdByItemId(archiveItemDto.Id)));

                if (archiveType.Equals(CoreObjectType.AstArchive))
                {
                    // The archives written are the prepared plain Archive items that list the AST
                    // archive's inner id among their parents.
                    var archivesToSave = PreparedExportObjects.Where(
                        x => x.GetItemType().Equals(CoreObjectType.Archive) && x.ParentsIds.Contains(exportArchive.InnerId));

                    foreach (var archive in archivesToSave)
                    {
                        var path = _dirPath + Path.DirectorySeparatorChar;
                        // Archives under a controller go into a subfolder chain named after the
                        // controller's group and its ancestor groups; others go directly into the
                        // target directory.
                        var firstDto = GetFirstParentByType(archive, CoreObjectType.Controller);
                        if (firstDto != null)
                        {
                            var gr = GetFirstParentByType(firstDto, CoreObjectType.Group);
                            path = path + GetAstArchiveFieldDataPath(gr) + Path.DirectorySeparatorChar;
                        }
                        if (archive.GetFieldData() != null)
                        {
                            try
                            {
                                // A failed directory creation is buffered, and SaveArchiveData
                                // still tries to write.
                                Directory.CreateDirectory(Path.GetDirectoryName(path));
                            }
                            catch (Exception ex)
                            {
                                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                                exceptionsBuffer.Add(new ExportSavingFilePSException(ex, ExportFileKind.File, path));
                            }
                            SaveArchiveData(archive, path);
                        }
                    }
                }
                else
                {
                    SaveArchiveData(exportArchive, _dirPath, archivFdFileName);
                }
            }
            catch (PSException psException)
            {
                exceptionsBuffer.Add(psException);
            }
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                return false;
            }
            exceptionsBuffer.ThrowIfNotEmpty();
            return true;
        }

        /// <summary>
        /// Writes the first prepared item's field data into the temp folder, named by its data name
        /// plus an optional "." + extension, and returns that path. When there are neither bytes
        /// nor a source file, it falls back to SaveSpecialFdHere and path stays empty.
        /// </summary>
        public bool SaveFieldDataToTemp(out string path, string extension)
        {
            var firstDto = PreparedExportObjects.First();
            byte[] bytes;
            string pathNew = null;
            path = string.Empty;
            if (firstDto != null)
            {
                if ((bytes = firstDto.GetFieldData()) != null || (pathNew = firstDto.GetFieldDataAsFile()) != null)
                {
                    path = _tempExportDir + firstDto.GetFieldDataName();
                    if (!string.IsNullOrEmpty(extension))
                    {
                        path = path + "." + extension;
                    }

                    if (bytes != null)
                    {
                        File.WriteAllBytes(path, bytes);
                    }
                    else
                    {
                        File.Copy(pathNew, path, true);
                    }
                    return true;
                }
            }

            return (firstDto != null && firstDto.SaveSpecialFdHere(_tempExportDir));
        }

        /// <summary>
        /// Non-archive entities are ignored. Without a given name the file is named Name plus "."
        /// and the controller type's archive extension, so name "A" with extension "x" gives "A.x",
        /// and with an empty extension just "A".
        /// </summary>
        private static void SaveArchiveData(ExportItemDto archive, string path, string fdFileName = null)
        {
            var archiveDto = archive.Entity as ArchiveDto;
            if (archiveDto == null) return;

            string fileName;
            if (string.IsNullOrEmpty(fdFileName))
            {
                var ext = ((ArchiveDto) archive.Entity).ControllerType.GetArchiveExtension();
                fdFileName = ((ArchiveDto)archive.Entity).Name + (!string.IsNullOrEmpty(ext) ? ("." + ext) : "");
            }

            fileName = path + Path.DirectorySeparatorChar + fdFileName;

            try
            {
                File.WriteAllBytes(fileName, archive.GetFieldData());
            }
            catch (Exception ex)
            {
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
                // The write error is rethrown as a PSException subtype that carries the file path.
                throw new ExportSavingFilePSException(ex, ExportFileKind.File, fileName);
            }
        }

        /// <summary>
        /// Picks what to export for an AST archive: its first group parent, else its first
        /// controller parent's group. topParent true climbs to the topmost group. For example,
        /// controller C in group G1 in G2 with topParent false moves from C to G1, then stops, and
        /// G1 is exported with its whole subtree.
        /// </summary>
        private void AddAstParentToPrepared(AstArchiveDto astArchiveDto, bool topParent = false)
        {
            if (astArchiveDto == null) return;
            try
            {
                if (astArchiveDto.Parents.ContainsKey(CoreObjectType.Group) || 
                    astArchiveDto.Parents.ContainsKey(CoreObjectType.Controller))
                {
                    bool isGroup = false;
                    Guid guid = Guid.Empty;
                    ItemDto item = null;
                    if (astArchiveDto.Parents.ContainsKey(CoreObjectType.Group) && astArchiveDto.Parents[CoreObjectType.Group].Any())
                    {
                        isGroup = true;
                        guid = astArchiveDto.Parents[CoreObjectType.Group].First();
                        item = _psClient.GetSingle(CoreObjectType.Group, guid) as GroupDto;
                    }
                    else if (astArchiveDto.Parents[CoreObjectType.Controller].Any())
                    {
                        guid = astArchiveDto.Parents[CoreObjectType.Controller].First();
                        item = _psClient.GetSingle(CoreObjectType.Controller, guid) as ItemDto;
                    }

                    if (item != null)
                    {
                        while (item != null && item.Parents.ContainsKey(CoreObjectType.Group))
                        {
                            // Without topParent the climb stops at the first group reached,
                            // whether it was the starting parent or the controller's group.
                            if (isGroup && !topParent)
                                break;

                            isGroup = true;
                            guid = item.Parents[CoreObjectType.Group].First();
                            item = _psClient.GetSingle(CoreObjectType.Group, guid) as ItemDto;
                        }

                        PrepareExportObject(isGroup ? CoreObjectType.Group : CoreObjectType.Controller, true, guid);
                    }
                    else
                    {
                        // If the parent item can't be loaded, only the AST archive and its
                        // children are exported.
                        PrepareExportObject(CoreObjectType.AstArchive, true, astArchiveDto.Id);
                    }
                }
                else
                {
                    PrepareExportObject(CoreObjectType.AstArchive, true, astArchiveDto.Id);
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; SaveArchives then sees the missing item when
                // it looks up the archive.
                ImportUtils.LogMessage(LogLevel.Info, ex.Message);
            }
        }

        /// <summary>
        /// Joins the group names from the root down to this group by recursing through prepared
        /// group parents, so "Plant" above "Line" gives "Plant" + separator + "Line". A null or
        /// non-group input gives an empty string.
        /// </summary>
        private string GetAstArchiveFieldDataPath(ExportItemDto exportItemDto)
        {
            var path = string.Empty;
            if (exportItemDto == null)
                return path;

            if (!exportItemDto.GetItemType().Equals(CoreObjectType.Group))
                return path;

            path = ((GroupDto)exportItemDto.Entity).Name;
            var firstDto = GetFirstParentByType(exportItemDto, CoreObjectType.Group);
            if (firstDto != null)
            {
                var localPath = GetAstArchiveFieldDataPath(firstDto);
                path = localPath + Path.DirectorySeparatorChar + path;
            }

            return path;
        }

        /// <summary>
        /// Returns null when no prepared item of that type is among the item's parents.
        /// </summary>
        private ExportItemDto GetFirstParentByType(ExportItemDto exportItemDto, CoreObjectType type)
        {
            try
            {
                return PreparedExportObjects.First(x => x.GetItemType().Equals(type) &&
                                        exportItemDto.ParentsIds.Contains(x.InnerId));
            }
            catch (Exception)
            {
                return null;
            }
        }

        private void RemoveBrokenRelationships()
        {
            foreach (var item in PreparedExportObjects.Where(x => x.ParentsIds.Count > 0))
            {
                // The parent list is copied because entries are removed while iterating.
                foreach (var parent in item.ParentsIds.ToList())
                {
                    if (PreparedExportObjects.Any(x => x.InnerId.Equals(parent))) continue;
                    item.ParentsIds.Remove(parent);
                }
            }
        }

        private void MakeEntitiesNode(bool saveAccessCodes, bool addSensitiveInfo, bool withFieldData = true)
        {
            foreach (var item in PreparedExportObjects)
            {
                var fragment = _xmlDocument.CreateDocumentFragment();
                // Only the child nodes of the returned entity node are copied, and reparsing the
                // string creates them inside _xmlDocument so that AppendChild accepts them.
                fragment.InnerXml = item.GetExportEntityNode(saveAccessCodes, addSensitiveInfo, withFieldData).InnerXml;

                _entitiesNode.AppendChild(fragment);
            }
        }

        /// <summary>
        /// Inner ids start at 1 and follow first use: A gives 1, B gives 2, A again gives 1. Lookup
        /// is a linear scan of the registry.
        /// </summary>
        private int GetIdByItemId(Guid itemId)
        {
            if (_itemIds.Any(x => x.ItemId.Equals(itemId)))
            {
                return _itemIds.First(x => x.ItemId.Equals(itemId)).InnerId;
            }

            _itemIds.Add(new GuidId(_itemIds.Count + 1, itemId));
            return _itemIds.Count;
        }

        /// <summary>
        /// Called first in the constructor, because MakeExportItemDto reads this map.
        /// </summary>
        private void PrepareCollection()
        {
            ExportDto = new Dictionary<CoreObjectType, Type>
            {
                {CoreObjectType.Group, typeof (ExportGroupDto)},
                {CoreObjectType.Archive, typeof (ExportArchiveDto)},
                {CoreObjectType.AstArchive, typeof (ExportAstArchiveDto)},
                {CoreObjectType.ConfFile, typeof (ExportConfFileDto)},
                {CoreObjectType.Connection, typeof (ExportConnectionDto)},
                {CoreObjectType.Controller, typeof (ExportControllerDto)},
                {CoreObjectType.ControlWindow, typeof (ExportControlWindowDto)},
                {CoreObjectType.Curve, typeof (ExportCurveDto)},
                {CoreObjectType.Dictionary, typeof (ExportDictionaryDto)},
                {CoreObjectType.EcuFile, typeof (ExportEcuFileDto)},
                {CoreObjectType.Firmware, typeof (ExportFirmwareDto)},
                {CoreObjectType.GeneralFile, typeof (ExportGeneralFileDto)},
                {CoreObjectType.GraphicFont, typeof (ExportGraphicFontDto)},
                {CoreObjectType.Font, typeof (ExportFont)},
                {CoreObjectType.Help, typeof (ExportHelpDto)},
                {CoreObjectType.HmiProject, typeof (ExportHmiProjectDto)},
                {CoreObjectType.Image, typeof (ExportImageDto)},
                {CoreObjectType.Manual, typeof (ExportManualDto)},
                {CoreObjectType.Password, typeof (ExportPasswordDto)},
                {CoreObjectType.QuickConnection, typeof (ExportQuickConnectionDto)},
                {CoreObjectType.Style, typeof (ExportStyleDto)},
                {CoreObjectType.Template, typeof (ExportTemplateDto)},
                {CoreObjectType.Clone, typeof (ExportCloneDto)},
                {CoreObjectType.TranslationUi, typeof (ExportTranslationUiDto)},
                {CoreObjectType.EcuList, typeof (ExportEcuList)},
                {CoreObjectType.FwModule, typeof (ExportFwModule)},
                {CoreObjectType.FwExtras, typeof (ExportFwExtras)},
                {CoreObjectType.BufferedArchive, typeof(ExportBufferedArchiveDto)}
            };
        }
    }
}
