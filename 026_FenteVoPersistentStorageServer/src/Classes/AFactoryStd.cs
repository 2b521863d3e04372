using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.Server.Properties;
using FenteVo.Library.EngineControlUnit;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace FenteVo.PersistentStorage.Server.Classes
{
    /// <summary>
    /// Class representing one type of items(COC) with basic operations like add, delete, etc...
    /// </summary>
    /// <typeparam name="T">Item descendant</typeparam>
    public abstract class AFactoryStd<T> : IFactory where T : ItemDto
    {
        /// <summary>
        /// Store id of index object for this module
        /// </summary>
        private static readonly Guid IndexId = Guid.Empty;
        /// <summary>
        /// Access to IO layer for underlying bytes storage
        /// </summary>
        protected readonly IPersistentStorage Storage;
        /// <summary>
        /// Id of the module to which this factory belongs to
        /// </summary>
        protected Guid ModuleId;
        /// <summary>
        /// Index collection, all actual items are serialized there
        /// </summary>
        List<object> _index;
        /// <summary>
        /// Last occured exception
        /// </summary>
        private Exception _lastException;
        /// <summary>
        /// Key under which linked items of other types keep their back links to items of this
        /// factory. It is also passed as the name when the module data is reset.
        /// </summary>
        protected readonly CoreObjectType FactoryType;

        /// <summary>
        /// Property to access index
        /// </summary>
        private List<object> Index
        {
            get { return _index; }

            set { _index = value; }
        }

        /// <summary>
        /// Basic constructor, need to provide IO layer access, module and type of object COOPC
        /// </summary>
        /// <param name="persistentStorage">IO layer access</param>
        /// <param name="module">Module</param>
        /// <param name="type">Item type</param>
        public AFactoryStd(IPersistentStorage persistentStorage, Guid module, CoreObjectType type)
        {
            Storage = persistentStorage;
            ModuleId = module;
            FactoryType = type;

            // Starts empty so that a stored index of zero length loads as an empty index.
            Index = new List<object>();
            // On a failed load, the module data is wiped to an empty state, the corrupted load is
            // flagged in the registry, and then a reload is tried. Each step runs only if the
            // previous one succeeded, and any failure throws, so a constructed factory always has
            // a loaded index.
            if (FillIndex() == false)
            {
                //Something is really wrong, we need to reset our DB to empty state
                var resetResult = IoLayerHelper.CleanDataToEmptyState(Storage, ModuleId, IndexId, FactoryType.ToString());
                //We reseting our DB, that mean we can loose important data, we need to ask UI
                resetResult = resetResult && IoLayerHelper.AddToRegistryCorruptedLoad(Storage);
                //After we do all that, we again try to load our DB... With great luck now we found valid state
                resetResult = resetResult && FillIndex();
                if (!resetResult)
                {
                    throw new Exception(Resources.ErrorFillIndex);
                }
            }
        }

        /// <summary>
        /// Serialize Index list to database
        /// </summary>
        /// <returns></returns>
        public bool SaveIndex()
        {
            return Serialize(Index);
        }
        /// <summary>
        /// Add new item (need to provide Item, Parents and Field Data)
        /// </summary>
        /// <param name="item">Obj to Add</param>
        /// <param name="parents">Parents to add with new Item (key type, dto)(can be null)</param>        
        /// <param name="fieldData">Field data to add with new Item (can be null)</param>
        /// <returns>Result</returns>
        public virtual bool Add(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, byte[] fieldData = null)
        {
            // This factory keeps no field data, so passing any is rejected and logged rather than
            // silently ignored.
            if (fieldData != null)
            {
                Storage.LogObjectMessage(this, Resources.FunctionAddWithBadParametrErrorLog);
                return false;
            }
            if (!CheckBaseParams())
            {
                return false;
            }

            var addItem = (T)item;
            // An id that is already indexed is refused, and nothing is changed.
            if (GetItem(addItem) != null)
            {
                return false;
            }
            // Create and modified stamps take the same UTC value, so a new item shows equal times.
            DateTime actualTime = DateTime.Now.ToUniversalTime();
            addItem.StorageCreateDateUtc = actualTime;
            addItem.StorageModifiedDateUtc = actualTime;
            // The item must be in the index before AddParents, because AddParents refuses ids it
            // cannot find. If linking fails, the item is taken out again so it does not stay in
            // memory unsaved.
            Index.Add(addItem);
            if ((parents != null) &&
                (AddParents(addItem.Id, parents) == false))
            {
                Index.RemoveAll(ByItemId(addItem.Id));
                return false;
            }
            return SaveIndex();
        }

        /// <summary>
        /// Update Item operation (need to provide Item, but can Field Data be null)
        /// </summary>
        /// <param name="item">Item to Update</param>
        /// <param name="dataField">Field Data, if all Item is being updated, not the only field (can be null)</param>
        /// <returns>Result</returns>
        public virtual bool Update(object item, byte[] dataField = null)
        {
            if (dataField != null)
            {
                Storage.LogObjectMessage(this, Resources.FunctionUpdateWithBadParamaterErrorLog);
                return false;
            }
            if (!CheckBaseParams())
            {
                return false;
            }

            var updateItem = (T)item;
            // UpdateMe copies into the stored instance; the passed object itself never enters the
            // index.
            var actItem = GetItem(updateItem);
            if (actItem == null)
            {
                CreateLastException(Resources.ErrorUpdateFactory);
                return false;
            }
  
            // The modified stamp is touched only when UpdateMe reports success.
            if (actItem.UpdateMe(updateItem) == false)
            {
                return false;
            }
            actItem.StorageModifiedDateUtc = DateTime.Now.ToUniversalTime();
            return SaveIndex();
        }
        /// <summary>
        /// Delete item
        /// </summary>
        /// <param name="itemId">Serial number of item to delete</param>
        /// <returns>Result</returns>
        public virtual bool Delete(Guid itemId)
        {
            if (!CheckBaseParams())
            {
                return false;
            }
            //delete item in index (if exist)
            if (Index.RemoveAll(ByItemId(itemId)) == 0)
            {
                return false;
            }
            return SaveIndex();
        }

        /// <summary>
        /// Get field data by specified serial number
        /// </summary>
        /// <param name="fieldData">Out variable to get back data in(return)</param>
        /// <param name="itemId">Serial number of Item field data of which is getting obtained</param>
        /// <returns>Result</returns>
        public virtual bool GetFieldDataByGuid(out byte[] fieldData, Guid itemId)
        {
            // The base factory holds no field data, so this always fails and logs.
            fieldData = null;
            Storage.LogObjectMessage(this, Resources.FunctionGetFieldDataByGuidUsedErrorLog);
            return false;
        }

        /// <summary>
        /// House-Selection method
        /// </summary>
        /// <param name="preObject">Delegate in items of index or T type </param>
        /// <returns>List of selected items</returns>
        public List<object> Select(object preObject)
        {
            Func<T, bool> preItem;
            // Matching is on the exact delegate type, so any other delegate type gets null, not an
            // empty list. A Func<ItemDto,bool> is wrapped so it can be applied to T.
            if (preObject.GetType() == typeof(Func<ItemDto, bool>))
            {
                preItem = item => ((Func<ItemDto, bool>)preObject)(item);
            }
            else if (preObject.GetType() == typeof(Func<T, bool>))
            {
                preItem = (Func<T, bool>)preObject;
            }
            else
            {
                return null;
            }
            //filter by delegate.invoke method                
            return Index.Where(p => preItem((T)p)).ToList();
        }

        /// <summary>
        /// Add parents to the item
        /// </summary>
        /// <param name="itemId">Item to attach new parents</param>
        /// <param name="parents">Collection of new parents</param>
        /// <returns>Result</returns>
        public bool AddParents(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> parents)
        {
            if (!CheckBaseParams(itemId))
            {
                return false;
            }
            // CheckBaseParams(itemId) has already proved the id exists, so Find cannot return null
            // here.
            var actual = (T)Index.Find(ByItemId(itemId));

            if (!ValidParents(actual, parents))
            {
                return false;
            }

            // One timestamp goes on this item and on every newly linked parent, so both sides
            // match.
            actual.StorageModifiedDateUtc = System.DateTime.Now.ToUniversalTime();
            if (actual.Parents == null)
            {
                actual.Parents = new SerializableDictionary<CoreObjectType, List<Guid>>();
            }
            // true puts the back links into each parent's Childs list under FactoryType.
            AddNewLinks(actual.Id, actual.Parents, true, parents, actual.StorageModifiedDateUtc);

            return SaveIndex();
        }

        /// <summary>
        /// Add childs to the item
        /// </summary>
        /// <param name="itemId">Item to attach new childs</param>
        /// <param name="childs">Collection of new childs</param>
        /// <returns>Result</returns>
        public bool AddChilds(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> childs)
        {
            if (!CheckBaseParams(itemId))
            {
                return false;
            }
            var actual = (T)Index.Find(ByItemId(itemId));

            // Each child must be able to accept this item as a parent of FactoryType within its
            // own caps.
            if (!ValidChilds(actual, childs))
            {
                return false;
            }

            actual.StorageModifiedDateUtc = System.DateTime.Now.ToUniversalTime();
            if (actual.Childs == null)
            {
                actual.Childs = new SerializableDictionary<CoreObjectType, List<Guid>>();
            }
            AddNewLinks(actual.Id, actual.Childs, false, childs, actual.StorageModifiedDateUtc);

            return SaveIndex();
        }

        /// <summary>
        /// Delete existing parents from the item
        /// </summary>
        /// <param name="itemId">Item from which to remove parents</param>
        /// <param name="parents">Collection of parents to remove</param>
        /// <returns>Result</returns>
        public bool DelParents(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> parents)
        {
            if (!CheckBaseParams(itemId))
            {
                return false;
            }
            var actual = (T)Index.Find(ByItemId(itemId));
            // Every requested parent must already be linked, otherwise nothing is removed.
            if (!CheckLinksAllIn(actual.Parents, parents))
            {
                return false;
            }
            System.DateTime now = DateTime.Now.ToUniversalTime();
            foreach (var dictionaryItem in parents)
            {
                foreach (var item in dictionaryItem.Value)
                {
                    item.StorageModifiedDateUtc = now;
                    // The parent must hold a Childs list under FactoryType; without that key the
                    // dictionary indexer throws KeyNotFoundException.
                    if (!DelLinkFromCollections(actual.Parents[dictionaryItem.Key], item.Id, item.Childs[FactoryType], actual.Id))
                    {
                        return false;
                    }
                    // Lists that become empty lose their key, so "no links of a type" always means
                    // the key is absent. CheckLinksAllIn and GetMaxNewType rely on that.
                    NullEmptyList(actual.Parents, dictionaryItem.Key);
                    NullEmptyList(item.Childs, FactoryType);

                }
            }
            actual.StorageModifiedDateUtc = now;
            return SaveIndex();
        }

        /// <summary>
        /// Remove childs from item
        /// </summary>
        /// <param name="itemId">Item to remove childs</param>
        /// <param name="childs">Collection of childs to be removed</param>
        /// <returns>Result</returns>
        public bool DelChilds(Guid itemId, Dictionary<CoreObjectType, List<ItemDto>> childs)
        {
            if (!CheckBaseParams(itemId))
            {
                return false;
            }
            var actual = (T)Index.Find(ByItemId(itemId));

            if (!CheckLinksAllIn(actual.Childs, childs))
            {
                return false;
            }

            var now = System.DateTime.Now.ToUniversalTime();
            actual.StorageModifiedDateUtc = now;
            foreach (var dictionaryItem in childs)
            {
                foreach (var item in dictionaryItem.Value)
                {
                    item.StorageModifiedDateUtc = now;
                    if (!DelLinkFromCollections(actual.Childs[dictionaryItem.Key], item.Id, item.Parents[FactoryType], actual.Id))
                    {
                        return false;
                    }
                    NullEmptyList(actual.Childs, dictionaryItem.Key);
                    NullEmptyList(item.Parents, FactoryType);

                }
            }
            return SaveIndex();
        }
        /// <summary>
        /// Delete connection between two item, items must exist in tables
        /// </summary>
        /// <param name="links1">Collection of links for first item</param>
        /// <param name="id1">ID of first item</param>
        /// <param name="links2">Collection of links for second item</param>
        /// <param name="id2">ID of second item</param>
        /// <returns>Result</returns>
        private bool DelLinkFromCollections(List<Guid> links1, Guid id1, List<Guid> links2, Guid id2)
        {
            // The link is removed in both directions or in neither. If the back link is missing,
            // id1 is put back, at the end of links1.
            if (links1.Remove(id1))
            {
                if (links2.Remove(id2))
                {
                    return true;
                }

                links1.Add(id1);
            }
            return false;
        }
        /// <summary>
        /// If list on key in links is empty, remove the key
        /// </summary>
        /// <param name="links">Ref to collection links</param>
        /// <param name="key">Key</param>
        private void NullEmptyList(SerializableDictionary<CoreObjectType, List<Guid>> links, CoreObjectType key)
        {
            // The key must be present; callers only pass keys they have just used.
            if (links[key].Count == 0)
            {
                links.Remove(key);
            }
        }

        /// <summary>
        /// Transform item id to real instance of an item
        /// </summary>
        /// <param name="itemId">Object that needs to be transformed</param>
        /// <returns>Result of transformation</returns>
        public ItemDto TransformId(Guid itemId)
        {
            if (!Index.Exists(ByItemId(itemId)))
            {
                return null;
            }

            return (ItemDto)Index.Find(ByItemId(itemId));
        }

        public virtual bool GetFieldDataAsFile(Guid itemId, out string filePath)
        {
            filePath = null;
            return false;
        }

        public virtual bool SaveFieldDataAsFile(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, string filePath = null)
        {
            // With no path this is a plain add-or-update. A path is refused because the base
            // factory stores no file content.
            if (string.IsNullOrEmpty(filePath))
            {
                var addItem = (T)item;
                if (GetItem(addItem) != null)
                {
                    return Update(item);
                }
                return Add(item, parents);
            }
            Storage.LogObjectMessage(this, Resources.FunctionAddWithBadParametrErrorLog);
            return false;
        }

        /// <summary>
        /// Fill index with serialized objects 
        /// </summary>
        /// <returns>Result</returns>
        private bool FillIndex()
        {
            if (!CheckBaseParams())
            {
                return false;
            }
            try
            {
                var serial = Storage.GetItemBytes(ModuleId, IndexId);
                // null bytes count as a failed read and trigger the reset in the constructor. An
                // empty array means no index has been stored yet, and it loads as the empty list.
                if ((serial == null) ||
                    (serial.Length == 0))
                {
                    return serial != null;
                }

                using (var stream = new MemoryStream(serial))
                {
                    stream.Position = 0;

                    // Serialize always writes a List<T>, so a payload of any other type yields
                    // null and the load fails.
                    var indexList = _deserializator.Deserialize(stream) as List<T>;
                    if (indexList == null)
                    {
                        return false;
                    }

                    _index = indexList.Cast<object>().ToList();
                    return true;
                }
            }
            catch (Exception e)
            {
                // Exceptions are not rethrown; the false result sends the constructor into its
                // reset path.
                CreateLastException(e);

                return false;
            }
        }

        /// <summary>
        /// Add new links to the item and back links to the linked items
        /// </summary>
        /// <param name="itemId">Id of the item</param>
        /// <param name="actual">Actual links of the item</param>
        /// <param name="inChild">True if back links are added to childs of the linked items</param>
        /// <param name="newItems">Items to link</param>
        /// <param name="modifiedDate">Modification time to set on linked items</param>
        private void AddNewLinks(Guid itemId, Dictionary<CoreObjectType, List<Guid>> actual, bool inChild, Dictionary<CoreObjectType, List<ItemDto>> newItems, DateTime modifiedDate)
        {
            foreach (var dictionaryItem in newItems)
            {
                InitType(actual, dictionaryItem.Key);
                foreach (var newItem in dictionaryItem.Value)
                {
                    // Ids that are already linked are skipped, so repeating an add duplicates
                    // nothing on either side and leaves that item's stamp unchanged.
                    if (actual[dictionaryItem.Key].Exists(ById(newItem.Id)))
                    {
                        continue;
                    }
                    actual[dictionaryItem.Key].Add(newItem.Id);
                    if (inChild)
                    {
                        if (newItem.Childs == null)
                        {
                            newItem.Childs = new SerializableDictionary<CoreObjectType, List<Guid>>();
                        }
                        InitType(newItem.Childs, FactoryType);
                        newItem.Childs[FactoryType].Add(itemId);
                    }
                    else
                    {
                        if (newItem.Parents == null)
                        {
                            newItem.Parents = new SerializableDictionary<CoreObjectType, List<Guid>>();
                        }
                        InitType(newItem.Parents, FactoryType);
                        newItem.Parents[FactoryType].Add(itemId);
                    }
                    newItem.StorageModifiedDateUtc = modifiedDate;
                }
            }
        }

        /// <summary>
        /// Make sure the collection holds a list for the type
        /// </summary>
        /// <param name="collection">Collection of links</param>
        /// <param name="type">Type key</param>
        private void InitType(Dictionary<CoreObjectType, List<Guid>> collection, CoreObjectType type)
        {
            // Callers always pass a non-null collection.
            if (collection == null)
            {
                collection = new Dictionary<CoreObjectType, List<Guid>>();
            }
            if (!collection.ContainsKey(type))
            {
                collection.Add(type, new List<Guid>());
            }
        }

        /// <summary>
        /// Check if childs can be attached to the item
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="childs">Collection of new childs</param>
        /// <returns>Result</returns>
        private bool ValidChilds(ItemDto item, Dictionary<CoreObjectType, List<ItemDto>> childs)
        {
            if ((childs == null) || (childs.Count == 0))
            {
                return false;
            }
            // Reuses ValidParents by presenting this item to each child as a single parent of
            // FactoryType, so the caps come from the child.
            var asParent = new Dictionary<CoreObjectType, List<ItemDto>> { { FactoryType, new List<ItemDto>() } };
            asParent[FactoryType].Add(item);
            foreach (var dictionaryItem in childs)
            {
                if ((dictionaryItem.Value == null) || (dictionaryItem.Value.Count == 0))
                {
                    return false;
                }
                foreach (var child in dictionaryItem.Value)
                {
                    if (!ValidParents(child, asParent))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Check if parents can be attached to the item
        /// </summary>
        /// <param name="item">Item</param>
        /// <param name="parents">Collection of new parents</param>
        /// <returns>Result</returns>
        private bool ValidParents(ItemDto item, Dictionary<CoreObjectType, List<ItemDto>> parents)
        {
            if ((parents == null) || (parents.Count == 0))
            {
                return false;
            }
            foreach (var type in parents.Keys.ToArray())
            {
                if ((parents[type] == null) ||
                    (parents[type].Count == 0) ||
                    (parents[type].Count > GetMaxNewType(type, item)))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Get how many new parents of the type can be attached to the item
        /// </summary>
        /// <param name="type">Parent type</param>
        /// <param name="item">Item</param>
        /// <returns>Count of new parents allowed</returns>
        private int GetMaxNewType(CoreObjectType type, ItemDto item)
        {
            // A type that is not listed allows 0 new parents, so any parent of that type is
            // refused. A cap of 0 or less means no limit.
            if ((item.GetMaxParentType == null) || !item.GetMaxParentType.ContainsKey(type))
            {
                return 0;
            }
            if (item.GetMaxParentType[type] <= 0)
            {
                return int.MaxValue;
            }
            var actualCount = 0;
            if ((item.Parents != null) && item.Parents.ContainsKey(type))
            {
                actualCount = item.Parents[type].Count;
            }
            // Negative when the item already exceeds its cap; any non-empty request then fails.
            return item.GetMaxParentType[type] - actualCount;
        }

        /// <summary>
        /// Check that all links to delete exist in actual links
        /// </summary>
        /// <param name="actualLinks">Actual links of the item</param>
        /// <param name="deleteLinks">Links to delete</param>
        /// <returns>Result</returns>
        private bool CheckLinksAllIn(Dictionary<CoreObjectType, List<Guid>> actualLinks, Dictionary<CoreObjectType, List<ItemDto>> deleteLinks)
        {
            // An empty request fails instead of counting as a no-op.
            if ((actualLinks == null) || (deleteLinks == null) ||
                (actualLinks.Count == 0) || (deleteLinks.Count == 0))
            {
                return false;
            }
            foreach (var dictionaryItem in deleteLinks)
            {
                if ((dictionaryItem.Value == null) || (dictionaryItem.Value.Count == 0))
                {
                    return false;
                }
                foreach (var item in dictionaryItem.Value)
                {
                    if (!actualLinks.ContainsKey(dictionaryItem.Key) ||
                        !actualLinks[dictionaryItem.Key].Exists(ById(item.Id)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// Writing uses the current types; reading goes through a binder that redirects some type
        /// names.
        /// </summary>
        private readonly BinaryFormatter _serializator = new BinaryFormatter();
        private readonly BinaryFormatter _deserializator = new BinaryFormatter { Binder = new BackCompatibleDeserializationBinder() };
        /// <summary>
        /// Serialize list of objects to database
        /// </summary>
        /// <param name="index">List to serialize</param>
        /// <returns>Result</returns>
        private bool Serialize(List<object> index)
        {
            using (var stream = new MemoryStream())
            {
                // Written as List<T> because FillIndex reads back only that type.
                _serializator.Serialize(stream, index.Cast<T>().ToList());
                // The whole index is rewritten under IndexId on every change.
                return Storage.UpdateItemBytes(ModuleId, IndexId, stream.ToArray());
            }
        }

        /// <summary>
        /// Get object from index by item
        /// </summary>
        /// <param name="item">Item of type T</param>
        /// <returns>Found item</returns>
        protected T GetItem(T item)
        {
            return (item == null) ? null : GetItem(item.Id);
        }

        /// <summary>
        /// Get object from index by item id
        /// </summary>
        /// <param name="itemId">Item ID</param>
        /// <returns>Item</returns>
        protected T GetItem(Guid itemId)
        {
            // Returns null for an unknown id.
            return (T)Index.Find(ByItemId(itemId));
        }

        /// <summary>
        /// Init all objects in index, i.e. object class after deserialization 
        /// </summary>
        protected void InitIndex()
        {
            // Stops at the first item that fails; the remaining items are not processed.
            foreach (T item in _index)
            {
                if (!ItemLoadOperations(item))
                {
                    throw new Exception(Resources.ErrorFillIndex);
                }
            }
        }


        /// <summary>
        /// Load operation executed for every item after deserialization 
        /// </summary>
        /// <param name="item">Item to perform operation on</param>
        /// <returns>Status</returns>
        protected virtual bool ItemLoadOperations(T item)
        {
            return true;
        }

        /// <summary>
        /// Search by item ID
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Delegate</returns>
        internal static Predicate<object> ByItemId(Guid itemId)
        {
            // Every index entry is a T, so the cast holds.
            return items => ((T)items).Id == itemId;
        }

        /// <summary>
        /// Search for id/guid in list
        /// </summary>
        /// <param name="itemId">Item Id</param>
        /// <returns>Delegate</returns>
        internal static Predicate<Guid> ById(Guid itemId)
        {
            return items => items == itemId;
        }

        /// <summary>
        /// Check basic operation params (storage,...)
        /// </summary>
        /// <returns>Status</returns>
        private bool CheckBaseParams()
        {
            if (Storage == null)
            {
                return false;
            }
            // Every operation fails unless the storage is Ready and the module is registered. No
            // message is logged for this.
            if (Storage.Status != PSConstants.PSStatusType.Ready)
            {
                return false;
            }
            return Storage.IsModuleRegistred(ModuleId);
        }

        /// <summary>
        /// Check basic operation params (storage, item,...)
        /// </summary>
        /// <param name="itemId">Item to check</param>
        /// <returns>Status</returns>
        private bool CheckBaseParams(Guid itemId)
        {
            if (!CheckBaseParams())
            {
                return false;
            }
            // Item-level operations also require the item to be indexed already.
            return Index.Exists(ByItemId(itemId));
        }

        /// <summary>
        /// Returns last exception occured
        /// </summary>
        /// <returns>Last serverexception</returns>
        public Exception GetLastException()
        {
            return _lastException;
        }
        /// <summary>
        /// Create last exception from object
        /// </summary>
        /// <param name="e">Server exception to create from </param>
        private void CreateLastException(Exception e)
        {
            // Logs only when storage exists; the exception is kept either way and replaces the
            // previous one.
            if (Storage != null)
            {
                Storage.LogObjectMessage(this, e.Message);
            }
            _lastException = e;
        }
        /// <summary>
        /// Create last serverexception from error message
        /// </summary>
        /// <param name="message">Error message</param>
        private void CreateLastException(string message)
        {
            CreateLastException(new Exception(message));
        }
    }

    /// <summary>
    /// When reading, redirects the listed type names to other types; all other names resolve as
    /// written.
    /// </summary>
    internal class BackCompatibleDeserializationBinder : SerializationBinder
    {
        #region Constants

        // Core Types
        private const string OriginTypeProgramCode = "FenteVo.Cooperation.ProgramCode";

        // EcuFactories Types
        private const string OriginTypeEcuListItemItemType = "FenteVo.Library.EngineControlUnit.EcuListItem+ItemType";

        #endregion

        public override Type BindToType(string assemblyName, string typeName)
        {
            switch (typeName)
            {
                #region Ecu
                case OriginTypeEcuListItemItemType:
                    {
                        // The nested enum is resolved from the executing assembly.
                        assemblyName = Assembly.GetExecutingAssembly().FullName;
                        typeName = typeof(EcuListItem.ItemType).FullName;
                        break;
                    }
                #endregion

                #region Cooperation
                case OriginTypeProgramCode:
                    {
                        // Values of this type are read as int from the core library.
                        assemblyName = Assembly.GetAssembly(typeof(int)).FullName;
                        typeName = typeof(int).FullName;
                        break;
                    }
                #endregion
            }

            string resultString = string.Format("{0}, {1}", typeName, assemblyName);
            // If the name does not resolve, Type.GetType returns null, and the formatter then
            // falls back to its default binding.
            return Type.GetType(resultString);
        }
    }
}
