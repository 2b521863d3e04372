using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using FenteVo.PersistentStorage.ImportExport.Properties;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    /// <summary>
    /// Base class for saving items (dtos) to DB -> import. Search a item node by its parameters and if it exists an item will be updated, otherwise a new item will be inserted.
    /// </summary>
    public abstract class ImportItemDto
    {
        #region Global logger

        /// <summary>
        /// Static logger for import classes in PersistentStorageImportExport namespace
        /// </summary>
        public static ILogger MessageLogger; 

        #endregion
        
        #region Dtos and Factories

        protected readonly PsClient Client;

        #endregion

        /// <summary>
        /// Converts collected inner parent ids into parent ids passed on insert.
        /// </summary>
        protected readonly XmlFileConsts.TransformIds TransformIds;

        private const BindingFlags PublicPropertyIgnoreCase = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public;

        #region constructor
        
        protected ImportItemDto(PsClient client, XmlFileConsts.TransformIds transform)
        {
            Client = client;
            TransformIds = transform;
        }
        
        #endregion

        #region Load Dto from xml node
        
        /// <summary>
        /// Returns Guid.Empty if item cannot be prepared or saved. Else returns new or existed Guid id
        /// </summary>
        internal Guid ImportThis(XmlNode itemNode, bool afterDelete = false)
        {
            // Cleared first because parent ids gathered while reading the previous node would
            // otherwise be passed on this node's insert.
            InnerParentId.Clear();
            byte[] fieldData;
            string fdFilePath;
            ItemDto item = PrepareItem(itemNode, out fieldData, out fdFilePath);
            // A unique item is looked up by comparing its parameters with every stored item of
            // this type; Guid.Empty means no match, or the item is not marked unique.
            Guid itemId = item.IsUnique ? UniqueThis(itemNode, item) : Guid.Empty;

            // A matching unique item is always updated with the new field data, with no newer-than
            // check.
            if (itemId != Guid.Empty && CheckItemType(item))
            {
                var type = GetItemType();
                ItemDto existed = Client.GetSingle(type, itemId) as ItemDto;
                if (existed != null)
                {
                    UpdateItem(type, existed, fieldData, fdFilePath);
                }
            }
            // When a unique match was found, the id of the stored item is returned and the insert
            // path is skipped.
            Guid result = itemId != Guid.Empty ? itemId : ImportThis(item, fieldData, fdFilePath, afterDelete, true);
            // Notes are imported only for an item that was saved or matched, because each note
            // needs the owner id.
            if (result == Guid.Empty)
            {
                return result;
            }
            var noteNodes = itemNode.SelectNodes("Note");
            if (noteNodes != null)
            {
                foreach (XmlNode note in noteNodes)
                {
                    // A new ImportNote is created per node, all attached to the same owner id.
                    var importNote = new ImportNote(Client, GetItemType(), result);
                    importNote.ImportThis(note);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns Guid.Empty if some settings prevents saving node data to DB.
        /// </summary>
        /// <param name="item">Dto to be saved</param>
        /// <param name="fielddata">If fielddata stored within item is already prepared, set here... if it is null, null fielddata is sent to server</param>
        /// <param name="filePathWithFieldData">File path with field data</param>
        protected internal Guid ImportThis(ItemDto item, byte[] fielddata = null, string filePathWithFieldData = null, bool afterDelete = false, bool overwriteOnlyByNewer = true)
        {
            // A failed pre-import check stops the save, and Guid.Empty tells the caller that
            // nothing was written.
            if (!CheckItemType(item) || !PreImportActions(item))
            {
                return Guid.Empty;
            }

            ItemDto existed = ItemExists(item);

            // An existing item that is not newer is left untouched, but its id is still returned
            // so callers can link to it.
            if (existed != null && overwriteOnlyByNewer && !ItemIsNewer(item, existed))
            {
                return existed.Id;
            }

            if (existed != null)
            {
                // Copies the stored id onto the new dto so the update targets the existing record
                // rather than creating a second one.
                AddDataFromExisted(item, existed);
                UpdateItem(GetItemType(), item, fielddata, filePathWithFieldData);
            }
            else if (!ImportItem(GetItemType(), item, fielddata, filePathWithFieldData, afterDelete))
            {
                return Guid.Empty;
            }

            PostImportActions(item);
            return item.Id;
        }
        
        /// <summary>
        /// Compares the exact runtime type with the default dto, so a subclass of the expected dto
        /// does not pass.
        /// </summary>
        protected virtual bool CheckItemType(ItemDto item) => item != null && item.GetType() == CreateDefaultItem().GetType();

        #region Item exists in DB
        
        /// <summary>
        /// Returns the existing item matching the predicate, only when exactly one such item exists.
        /// </summary>
        private ItemDto ItemExists(ItemDto item)
        {
            // A null predicate means the subclass has no lookup rule, so every item goes to
            // insert.
            object predicate = GetPredicateForExisted(item);

            if (predicate == null)
            {
                return null;
            }

            var result = Client.Select(GetItemType(), predicate);
            // Zero or several matches both count as not existing, which leads to an insert.
            return result != null && result.Count() == 1 ? result[0] as ItemDto : null;
        }

        protected virtual object GetPredicateForExisted(ItemDto item) => null;

        /// <summary>
        /// Comparer to know if imported file is newer. Default value is true -> imported file won't be disregard.
        /// </summary>
        protected virtual bool ItemIsNewer(ItemDto newItem, ItemDto existedItem) => true;

        /// <summary>
        /// In Dto there are some varaibles, which won't be exported, because they are not important for equality checking. But these variables have some sense and we need restore their existing values...
        /// </summary>
        protected virtual void AddDataFromExisted(ItemDto newItem, ItemDto existedItem)
        {
            newItem.Id = existedItem.Id;
        }

        protected virtual bool PreImportActions(ItemDto item) => true;

        protected virtual bool PostImportActions(ItemDto item) => true;
        
        #endregion
        
        #region Prepare Dto

        /// <summary>
        /// Returns dto with filled parameters.
        /// </summary>
        /// <param name="itemNode"></param>
        /// <param name="fielddata">dto might contain fieldata already as dto property if fieldData != null, otherwise filled data has to be send in PS method</param>
        /// <param name="withId"></param>
        internal ItemDto PrepareItem(XmlNode itemNode, out byte[] fielddata, bool withId = false)
        {
            string filePathForFieldData;
            return PrepareItem(itemNode, out fielddata, out filePathForFieldData, withId);
        }

        internal ItemDto PrepareItem(XmlNode itemNode, out byte[] fielddata, out string filePathForFieldData, bool withId = false)
        {
            ItemDto item = CreateDefaultItem();
            // A freshly created dto counts as default until the node's Item section sets
            // IsDefault.
            item.IsDefault = true; //if data aren't set (IsDefault field), default dto creates default flag
            //set to default null to avoid not equality between dto without field data (if part of routine restores item dto without field data!)
            fielddata = null;
            filePathForFieldData = null;

            // Lets subclasses clear state kept between nodes before this node's parameters are
            // applied.
            ResetItemValues();

            foreach (XmlNode node in itemNode.ChildNodes)
            {
                if (XmlFileConsts.CheckNodeAndName(node, "Parameter") && XmlFileConsts.AttributeIsOk(node.Attributes["value"]))
                {
                    //fdFileSystemPath must have different behavior
                    if (node.Attributes["name"].Value.Equals("FieldData", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Single-xml-file stores take a file path, while the other stores take the
                        // bytes read from the file.
                        if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(GetItemType()) == FactoryType.FactoryWithLargeFieldData)
                        {
                            filePathForFieldData = ProcessFieldDataAsFile(item, node.Attributes["value"].Value);
                        }
                        else
                        {
                            fielddata = ProcessFieldData(item, node.Attributes["value"].Value);
                        }
                    }
                    else if (node.Attributes["name"].Value.Equals("FdFileSystemPath", StringComparison.InvariantCultureIgnoreCase))
                    {
                        ProcessFdFileSystemPath(item, node.Attributes["value"].Value);
                    }
                    else
                    {
                        // Falls back to an empty string, so SetValue never receives a null value.
                        string innerStringValue = node.Attributes["value"].Value ?? string.Empty;
                        SetValue(item, node.Attributes["name"].Value, innerStringValue);
                    }
                }
                else if (XmlFileConsts.CheckNodeAndName(node, "InnerType"))
                {
                    if (node.Attributes["name"].Value.Equals("Item", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The Item section holds the base properties and the parent references,
                        // not the type-specific ones.
                        LoadItemDto(item, node, withId);
                    }
                    else
                    {
                        LoadInnerType(item, node, node.Attributes["name"].Value);
                    }
                }
            }
            return item;
        }

        protected virtual void ResetItemValues()
        {
        }

        /// <summary>
        /// Sometimes we need fdFileSystemPath read because this property is required to be valid file path to FieldData when Upload is executed.
        /// </summary>
        protected virtual void ProcessFdFileSystemPath(ItemDto item, string fdFileSystemPath)
        {
            IDtoFdFileSystemPath fdItemDto = item as IDtoFdFileSystemPath;
            // The path is kept only if it is rooted and names a file. For example, "data\a.bin" or
            // "C:\dir\" are ignored.
            if (fdItemDto != null && Path.IsPathRooted(fdFileSystemPath) && !string.IsNullOrEmpty(Path.GetFileName(fdFileSystemPath)))
            {
                fdItemDto.FdFileSystemPath = fdFileSystemPath;
            }
        }

        protected virtual byte[] ProcessFieldData(ItemDto item, string relativeFilePath) => ImportUtils.GetFieldData(relativeFilePath, false);

        internal void ProcessesForFdFileSystemPath(ItemDto item, string fdFileSystemPath)
        {
            if (CheckItemType(item))
            {
                ProcessFdFileSystemPath(item, fdFileSystemPath);
            }
            else
            {
                LogMessage(LogLevel.Error, string.Format(Resources.ImportDtoWrongItemType, GetItemType()));
            }
        }

        internal byte[] ProcessesForFieldData(ItemDto item, string relativeFilePath)
        {
            // A null or empty path is logged with the same wrong-type message and returns null.
            if (CheckItemType(item) && !string.IsNullOrEmpty(relativeFilePath))
            {
                return ProcessFieldData(item, relativeFilePath);
            }

            LogMessage(LogLevel.Error, string.Format(Resources.ImportDtoWrongItemType, GetItemType()));
            return null;
        }

        protected virtual string ProcessFieldDataAsFile(ItemDto item, string relativeFilePath) => ImportUtils.PreparePath(relativeFilePath, false);
        #endregion

        #endregion

        #region Delete Dto
        
        /// <summary>
        /// Deletes all stored items whose properties match the parameters of the node.
        /// </summary>
        internal bool DeleteThis(XmlNode itemNode)
        {
            // Every matching stored item is deleted. The result is the outcome of the last delete
            // only, and false when nothing matched.
            return MatchWithPs<bool>(itemNode, FuncForDeleteInMatch, false);
        }

        private Guid UniqueThis(XmlNode itemNode, object importedItem)
        {
            Guid returnedId = Guid.Empty;
            // Loads all stored items of this type, so the cost grows with the size of the store.
            var items = Client.SelectAll(GetItemType(), Guid.Empty);
            if (items == null)
            {
                return returnedId;
            }

            foreach (var item in items)
            {
                bool coincides = true;
                foreach (XmlNode node in itemNode.ChildNodes)
                {
                    // Non-element children such as comments or whitespace carry no name attribute.
                    if (node.NodeType != XmlNodeType.Element)
                    {
                        continue;
                    }

                    //note and fielddata doesn't make sense when searching 
                    string propertyName = node.Attributes["name"]?.Value;
                    if (propertyName == null || propertyName.Equals("Note", StringComparison.InvariantCultureIgnoreCase) || propertyName.Equals("FieldData", StringComparison.InvariantCultureIgnoreCase))
                    {
                        continue;
                    }

                    //Item node is compared through IsDefault property of itemDto
                    propertyName = propertyName == "Item" ? nameof(ItemDto.IsDefault) : propertyName;
                    //SuppControllerId node corresponds to SuppControllerIds property
                    propertyName = propertyName == "SuppControllerId" ? "SuppControllerIds" : propertyName;
                    
                    BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;
                    PropertyInfo pinfoSource = importedItem.GetType().GetProperty(propertyName, flags);
                    if (pinfoSource == null)
                    {
                        // An unknown property is skipped instead of failing the match, so it does
                        // not narrow the search.
                        LogMessage(LogLevel.Warning, string.Format(Resources.PropertyDoesntExists, GetItemType()));
                        continue;
                    }
                    PropertyInfo pinfoDto = item.GetType().GetProperty(propertyName, flags);
                    object valueFromXml = pinfoSource.GetValue(importedItem, null);
                    object valueFromDto = pinfoDto.GetValue(item, null);

                    //Both values are missing
                    if (valueFromDto == null && valueFromXml == null)
                    {
                        continue;
                    }
                    // A value that is null on one side only counts as a mismatch. Collections are
                    // compared element by element in order, and other values with Equals.
                    if (!(valueFromDto != null && valueFromXml != null && (typeof(IEnumerable).IsAssignableFrom(pinfoSource.PropertyType) ? ((IEnumerable) valueFromDto).Cast<object>().SequenceEqual(((IEnumerable) valueFromXml).Cast<object>()) : valueFromDto.Equals(valueFromXml))))
                    {
                        coincides = false;
                        break;
                    }
                }
                if (coincides)
                {
                    // Every match is visited. When there are several, each extra one is logged and
                    // the last one wins.
                    returnedId = FuncForUniqueInMatch(((ItemDto)item).Id, returnedId);
                }
            }

            return returnedId;
        }

        private TResult MatchWithPs<TResult>(XmlNode itemNode, Func<Guid, TResult, TResult> functionOnMatch, TResult initValue = default(TResult))
        {
            var items = Client.SelectAll(GetItemType(), Guid.Empty);
            if (items == null || !itemNode.ChildNodes.Cast<XmlNode>().Any(node => node.NodeType == XmlNodeType.Element))
            {
                return initValue;
            }
            
            // An item matches when no child node differs from the property of the same name. Only
            // element children are compared (with none, nothing matches): one without a name never
            // matches, and a missing value or a name without a matching property counts as a
            // missing value.
            return items
                .Select(item => new { item, matched = !itemNode.ChildNodes.Cast<XmlNode>().Where(node => node.NodeType == XmlNodeType.Element).Select(node => new { node, nodeName = node.Attributes["name"]?.Value }).Select(t => new { t, nodeValue = t.node.Attributes["value"]?.Value }).Select(t => new { t, itemValue = t.t.nodeName == null ? null : item.GetType().GetProperty(t.t.nodeName, BindingFlags.Public | BindingFlags.IgnoreCase | BindingFlags.Instance)?.GetValue(item, null) }).Where(t => t.t.t.nodeName == null || !ParametersAreSameOrExists(t.t.nodeValue, t.itemValue)).Select(t => t.t.nodeValue).Any() })
                .Where(t => t.matched)
                .Select(t => t.item)
                .Aggregate(initValue, (current, item) => functionOnMatch(((ItemDto) item).Id, current));
        }

        private bool ParametersAreSameOrExists(string valueFromXml, object valueFromDto)
        {
            // Null and empty count as the same missing value on either side.
            if (string.IsNullOrEmpty(valueFromXml) && string.IsNullOrEmpty(valueFromDto?.ToString()))
            {
                return true;
            }

            if (string.IsNullOrEmpty(valueFromXml) || string.IsNullOrEmpty(valueFromDto?.ToString()))
            {
                return false;
            }

            //Check duplicity of DateTime in filesystem
            DateTime resultDate;
            // Dates and bools are compared after parsing, so formatting differences such as "True"
            // versus "true" still match.
            if (valueFromDto is DateTime && DateTime.TryParse(valueFromXml, out resultDate))
            {
                if (resultDate.Equals(valueFromDto))
                {
                    return true;
                }
            }

            //Check duplicity of bool in filesystem
            bool resultBool;
            if (valueFromDto is bool && bool.TryParse(valueFromXml, out resultBool))
            {
                if (resultBool.Equals(valueFromDto))
                {
                    return true;
                }
            }
            
            //Check duplicity of list of objects in filesystem
            IList valueFromDtoList = valueFromDto as IList;
            // For list properties, one element equal to the xml text is enough. For example, "A"
            // matches a list holding A and B.
            if (valueFromDtoList != null) 
            {
                foreach (var item in valueFromDtoList)
                {
                    if (valueFromXml.Equals(item.ToString()))
                    {
                        return true;
                    }
                }
            }

            // The last resort is an ordinal, case-sensitive comparison with ToString.
            return valueFromXml.Equals(valueFromDto.ToString());

        }

        /// <summary>
        /// The empty id is rejected without calling the store.
        /// </summary>
        protected bool DeleteItemFromPs(Guid itemId) => itemId != Guid.Empty && FuncForDeleteInMatch(itemId, false);

        /// <summary>
        /// This function is used for deleting items within DeleteThis method
        /// </summary>
        private bool FuncForDeleteInMatch(Guid itemId, bool previousMatchedResult)
        {
            if (Client.Del(GetItemType(), itemId))
            {
                LogMessage(LogLevel.Info, string.Format(Resources.EntityWasDeleted, GetItemType(), itemId));
                return true;
            }

            LogMessage(LogLevel.Error, string.Format(Resources.EntityWasDeletedError, GetItemType(), itemId));
            return false;
        }
        
        /// <summary>
        /// This function is used for UniqueThis method where we need to count multiple similar items and notice user about problem.
        /// </summary>
        private Guid FuncForUniqueInMatch(Guid itemId, Guid previousMatchedResult)
        {
            // A second match means the unique item is ambiguous, which is reported but does not
            // stop the import.
            if (previousMatchedResult != Guid.Empty)
            {
                LogMessage(LogLevel.Warning, string.Format(Resources.EntityUniqueError, GetItemType(), itemId));
            }
            return itemId;
        }
        #endregion

        #region abstracts for Item

        protected abstract ItemDto CreateDefaultItem();
        internal abstract CoreObjectType GetItemType();

        protected abstract void SetValue(ItemDto inputItem, string name, string value);

        #endregion

        #region local helper methods
        
        /// <summary>
        /// Parent ids as written in the file. TransformIds maps them to store ids when an insert
        /// happens.
        /// </summary>
        protected readonly List<int> InnerParentId = new List<int>();
        
        /// <summary>
        /// Virtual method to overwrite rare situations, where more data needs to be loaded from xml node into Dto
        /// </summary>
        protected virtual void LoadInnerType(ItemDto inputItem, XmlNode node, string type)
        {}

        private void LoadItemDto(ItemDto item, XmlNode itemNode, bool withId = false)
        {
            foreach (XmlNode node in itemNode.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && node.Name == "Parameter" && XmlFileConsts.AttributeIsOk(node.Attributes["name"]) && XmlFileConsts.AttributeIsOk(node.Attributes["value"]))
                {
                    if (node.Attributes["name"].Value.Equals("Parent", StringComparison.InvariantCultureIgnoreCase))
                    {
                        int innerParentId;
                        // A Parent value that is not an integer is dropped without any log entry.
                        if (int.TryParse(node.Attributes["value"].Value, out innerParentId))
                        {
                            InnerParentId.Add(innerParentId);
                        }
                    }
                    else
                    {
                        SetItemValue(item, node.Attributes["name"].Value, node.Attributes["value"].Value, withId);

                    }
                }
            }
        }

        private bool ImportItem(CoreObjectType type, object item, byte[] fielddata = null, string filePathWithFieldData = null, bool afterDelete = false)
        {
            bool result;
            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(type) == FactoryType.FactoryWithLargeFieldData)
            {
                // The false flag marks this as an insert. Parent ids are passed only on insert,
                // never on update.
                result = Client.SaveFieldDataAsFile(type, item, TransformIds(InnerParentId), filePathWithFieldData, false);
            }
            else
            {
                result = Client.Add(type, item, TransformIds(InnerParentId), fielddata);
            }
            return InformUser(result, type, ((ItemDto)item).Id, afterDelete);
        }

        private bool UpdateItem(CoreObjectType type, object item, byte[] fielddata = null, string filePathWithFieldData = null)
        {
            bool result;
            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(type) == FactoryType.FactoryWithLargeFieldData)
            {
                result = Client.SaveFieldDataAsFile(type, item, null, filePathWithFieldData, true);
            }
            else
            {
                result = Client.Update(type, item, fielddata, true);
            }
            // Always reported with the update messages.
            return InformUser(result, type, ((ItemDto)item).Id, true);
        }

        private bool InformUser(bool result, CoreObjectType type, Guid itemId, bool afterDelete = false)
        {
            if (result)
            {
                // The afterDelete flag picks update wording, because a re-import after a delete is
                // reported as an update.
                LogMessage(LogLevel.Info, string.Format(afterDelete ? Resources.EntityUpdateOk: Resources.EntityInsertOk, type, itemId), new LoggerSetting(true, MessageColor.Ok));
            }
            else
            {
                LogMessage(LogLevel.Error, string.Format(afterDelete ? Resources.EntityUpdateError : Resources.EntityInsertError, type, itemId));                
            }
            return result;
        }

        protected void LogMessage(LogLevel level, string message, LoggerSetting setting = null)
        {
            // Logging is skipped when no logger has been assigned.
            MessageLogger?.LogMessage(this, level, message, setting);
        }
        
        /// <summary>
        /// Sets base dto properties (IsDefault, IsUnique and, if required, Id)
        /// </summary>
        private static void SetItemValue(ItemDto item, string name, string value, bool withId = false)
        {
            if (name.Equals(nameof(ItemDto.IsDefault), StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((bool x) => item.IsDefault = x, value);
            } else if(name.Equals(nameof(ItemDto.IsUnique), StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((bool x) => item.IsUnique = x, value);
            }
            else if (withId && name.Equals(nameof(ItemDto.Id), StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue((Guid x) => item.Id = x, value);
            }
        }

        #endregion
    }
}
