using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.Cooperation;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// Base Helper class with implemented base methods like ADD or GET which are used for basic items and for Translations
    /// </summary>
    public abstract class BaseHelperClass
    {
        protected abstract CoreObjectType DataType { get; }
        protected PsClient PSClient { get; set; }
        protected WcfEventClient EventClient;

        /// <summary>
        /// Register PS Client and Event Client. Tyhs function must be called after CTR in classes which inherits from BaseHelperClass.
        /// </summary>
        /// <param name="client">Communication PS Client which is used for communication with PS Server</param>
        /// <param name="eventClient">WCF event client for creating Callback event classes</param>
        public virtual void RegisterPsClient(PsClient client, WcfEventClient eventClient = null)
        {
            // A null client is ignored, keeping the previously registered client and event client.
            if (client == null) return;
            PSClient = client;
            EventClient = eventClient;
        }

        protected void SetAndCheckClient(ref PsClient client)
        {
            // An explicit client wins; otherwise the registered one is used. Throws when neither
            // is set.
            client = client ?? PSClient;
            if (client == null)
            {
                throw new ArgumentNullException(nameof(client));
            }
        }

        protected virtual bool AddItem(object item, PsClient client)
        {
            return AddItem(item, null, client);
        }

        protected virtual bool AddItem(object item, byte[] fieldData, PsClient client)
        {
            SetAndCheckClient(ref client);
            // Anything added through this helper is never flagged as default.
            if (item != null) ((ItemDto) item).IsDefault = false;
            return client.Add(DataType, item, null, fieldData);
        }

        protected virtual bool DeleteItem(Guid itemId, PsClient client)
        {
            SetAndCheckClient(ref client);
            return client.Del(DataType, itemId);
        }

        protected virtual bool UpdateItem(object item, PsClient client)
        {
            return UpdateItem(item, null, client);
        }

        protected virtual bool UpdateItem(object item, byte[] fieldData, PsClient client)
        {
            SetAndCheckClient(ref client);
            // Default items are read-only: updating one throws UnauthorizedAccessException.
            CheckItemDefault(item);
            // When no data is supplied, the stored field data is read back so the update does not
            // clear it.
            fieldData = fieldData ?? GetFieldData(((ItemDto) item).Id, client);
            return client.Update(DataType, item, fieldData);
        }

        private void CheckItemDefault(object item)
        {
            if (item != null && ((ItemDto) item).IsDefault)
            {
                throw new UnauthorizedAccessException("IsDefault");
            }
        }

        protected virtual List<T> GetItems<T>(Func<T, bool> predicate, PsClient client)
            where T : ItemDto
        {
            SetAndCheckClient(ref client);
            List<object> records = client.Select(DataType, predicate);
            // Null from the server stays null; the cast throws if a record is not a T.
            return records?.ConvertAll(t => (T) t);
        }

        protected virtual T GetOneItem<T>(Func<T, bool> predicate, PsClient client)
            where T : ItemDto
        {
            List<T> records = GetItems(predicate, client);
            if (records == null || records.Count == 0)
            {
                return null;
            }

            // More than one match is treated as an error rather than picking one. SaveItemAs and
            // SaveItemWithFile rely on this exception to switch to a new Id.
            if (records.Count > 1)
            {
                throw new ArgumentOutOfRangeException(nameof(records));
            }

            return records[0];
        }

        protected virtual T GetOneItem<T>(Func<T, bool> predicate, out byte[] fieldData, PsClient client)
            where T : ItemDto
        {
            T item = GetOneItem(predicate, client);
            if (item == null)
            {
                fieldData = null;
                return null;
            }

            // fieldData is null both when no item matches and when the server has no data for it.
            fieldData = GetFieldData(item.Id, client);
            return item;
        }

        protected byte[] GetFieldData(Guid itemId, PsClient client)
        {
            SetAndCheckClient(ref client);
            if (client.GetFieldDataByGuid(DataType, out byte[] fieldData, itemId))
            {
                return fieldData;
            }

            return null;
        }

        protected bool ItemExists(Guid itemId, PsClient client)
        {
            return ItemExists(itemId, out _, client);
        }

        protected bool ItemExists(Guid itemId, out bool isDefault, PsClient client)
        {
            Func<ItemDto, bool> predicate = t => t.Id == itemId;
            var item = GetOneItem(predicate, client);
            if (item == null)
            {
                isDefault = false;
                return false;
            }

            isDefault = item.IsDefault;
            return true;
        }

        /// <summary>
        /// Add or update file.
        /// Start with item type and identifiers
        /// </summary>
        /// <typeparam name="T">Some Item</typeparam>
        /// <param name="item">Item to be saved</param>
        /// <param name="data">byte data of file</param>
        /// <param name="addMethod">Method which add item</param>
        /// <param name="updateMethod">Method which update item</param>
        /// <param name="client">PS Client. When null than its used from register</param>
        /// <returns></returns>
        protected bool SaveItem<T>(T item, byte[] data, Func<T, byte[], PsClient, bool> addMethod,
            Func<T, byte[], PsClient, bool> updateMethod, PsClient client = null) where T : ItemDto
        {
            // ItemExists can throw ArgumentOutOfRangeException when several items share this Id.
            // It is not caught here, unlike in SaveItemAs and SaveItemWithFile. Editable items are
            // updated in place; default items are never overwritten but re-added under a fresh Id.
            if (ItemExists(item.Id, out bool isDefault, client))
            {
                if (!isDefault)
                {
                    item.IsDefault = false;
                    return updateMethod(item, data, client);
                }

                //If not allowed edit of deffault item, generate new Id for the Item
                item.Id = Guid.NewGuid();
            }

            return addMethod(item, data, client);
        }

        /// <summary>
        /// Add item with new ID. Used in SaveProjectAs, SaveLogConfAs etc...
        /// </summary>
        /// <typeparam name="T">Some Item</typeparam>
        /// <param name="item">Item to be saved</param>
        /// <param name="data">byte data of file</param>
        /// <param name="addMethod">Method which add item</param>
        /// <param name="client">PS Client. When null than its used from register</param>
        /// <returns></returns>
        public bool SaveItemAs<T>(T item, byte[] data, Func<T, byte[], PsClient, bool> addMethod, PsClient client = null)
            where T : ItemDto
        {
            try
            {
                if (ItemExists(item.Id, client))
                {
                    //If not allowed edit of deffault item, generate new Id for the Item
                    item.Id = Guid.NewGuid();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                item.Id = Guid.NewGuid();
            }

            return addMethod(item, data, client);
        }

        /// <summary>
        /// Find path to file preferably outside PS. Path to file must be in Item from DTO: IDtoFdFileSystemPath and IDtoFdFileName
        /// Search order:
        ///  - FdFileSystemPath + FdFileName
        ///  - FdFileSystemPath + defaultFileName  - where defaultFileName is other file. When defaultFileName is used in user project then it is edited and projectName/name became default.
        ///  - defaultFileName + systemDir
        /// </summary>
        /// <param name="dirName">Destination directory in FenteVo PC SUITE/Documents</param>
        /// <param name="defaultFileName">File name which is the same as the same data item in Ps server</param>
        /// <param name="dtoForFile">Item data transfer object with File path</param>
        /// <returns></returns>
        protected static string GetFilePathOutsidePs(string dirName, string defaultFileName, ItemDto dtoForFile)
        {
            // Both the path and the file-name interfaces are required, otherwise null.
            if (!(dtoForFile is IDtoFdFileSystemPath t1) || !(dtoForFile is IDtoFdFileName t2))
            {
                return null;
            }

            string psDir = Path.Combine(Paths.GetFenteVoPcSuiteDocumentsDir(), dirName);
            var dir = t1.FdFileSystemPath ?? psDir;
            if (Directory.Exists(dir))
            {
                // A null FdFileName combines to the directory itself, which File.Exists rejects,
                // so the default name is tried next. Example: dir "C:\X" with "a.cfg" gives
                // "C:\X\a.cfg".
                var filePath = Path.Combine(dir, t2.FdFileName ?? String.Empty);
                if (File.Exists(filePath)) return filePath;

                if (defaultFileName != null)
                {
                    filePath = Path.Combine(dir, defaultFileName);
                    if (File.Exists(filePath)) return filePath;
                }
            }
            else if (File.Exists(dir))
            {
                return dir;
            }

            return null;
        }

        /// <summary>
        /// Add or update file. Use link to file outside ps file structure. This is faster and more effective then use binary structure.
        /// Start with item type and identifiers
        /// </summary>
        /// <param name="item">Item to be saved</param>
        /// <param name="filePath">Path to file</param>
        /// <param name="client">PS Client. When null than its used from register</param>
        /// <returns></returns>
        protected bool SaveItemWithFile(ItemDto item, string filePath, PsClient client = null)
        {
            // The client is checked before the null item, so a missing client throws even for a
            // null item.
            SetAndCheckClient(ref client);
            if (item == null) return false;
            item.IsDefault = false;
            try
            {
                // Only default items get a new Id; an existing editable item is overwritten.
                if (ItemExists(item.Id, out bool isDefault, client) && isDefault)
                {
                    //If not allowed edit of deffault item, generate new Id for the Item
                    item.Id = Guid.NewGuid();
                }
            }
            catch (ArgumentOutOfRangeException)
            {
                item.Id = Guid.NewGuid();
            }

            return client.SaveFieldDataAsFile(DataType, item, null, filePath);
        }

        protected string GetFieldDataAsFile(Guid itemId, PsClient client)
        {
            SetAndCheckClient(ref client);
            if (client.GetFieldDataAsFile(DataType, itemId, out string filePath)) return filePath;
            return null;
        }

        /// <summary>
        /// Get one item form Ps server which have FileName in DTO. Perform new query if item is not found and
        /// search in default directory and return item with defined file path.
        /// </summary>
        /// <typeparam name="T">Some Item</typeparam>
        /// <param name="predicate">Search predicate</param>
        /// <param name="filePath">Path to file</param>
        /// <param name="client">PS Client. When null than its used from register</param>
        /// <returns>Ps item and filePath</returns>
        protected virtual T GetOneItem<T>(Func<T, bool> predicate, out string filePath, PsClient client)
            where T : ItemDto
        {
            T item = GetOneItem(predicate, client);
            if (item == null)
            {
                filePath = null;
                return null;
            }

            // filePath is null both when no item matches and when the server cannot provide a
            // file.
            filePath = GetFieldDataAsFile(item.Id, client);
            return item;
        }
    }
}
