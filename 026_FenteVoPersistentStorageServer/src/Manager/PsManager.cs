/*
 * Routes every storage operation for the item kinds in CoreObjectType to a per-kind factory held
 * in one dictionary, and keeps the parent/child links between items consistent across kinds. The
 * constructor registers the storage modules and then builds the settings, password and notes
 * managers and one factory per kind. Calls that change links (Add, AddParents, AddChilds,
 * DelParents, DelChilds, Del, Copy) follow the same path. They check the proposed links against
 * stored items, then call the factory of the changed item, then save the index of each kind on the
 * other side of the link. Deletion cascades to children that cannot stand alone, and copying
 * clones a whole child subtree together with its notes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using FenteVo.Cooperation;
using FenteVo.PersistentStorage.Server.Classes;
using FenteVo.PersistentStorage.Server.PasswordManager;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorage.Server.SettingsManager;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorageModules.Dto.Factory;
using FenteVo.PersistentStorage.Server.Properties;
using static FenteVo.PersistentStorageModules.Dto.WcfConst;
using log4net;

namespace FenteVo.PersistentStorage.Server.Manager
{
    /// <summary>
    /// Class PsManager that represents interface for using persistent storage.
    /// </summary>
    public sealed partial class PsManager
    {
        #region Fields

        /// <summary>
        /// The storage given to the constructor; each manager and factory built in InitFactories
        /// receives this same instance.
        /// </summary>
        private readonly IPersistentStorage _persistentStorage;
        private IPasswordManager _passwordManager;
        private SettingsManager.SettingsManager _settingManager;
        /// <summary>
        /// One factory per CoreObjectType, filled once by InitFactories. Most public methods index
        /// it directly, so a kind with no entry makes them throw KeyNotFoundException, while Select
        /// returns an empty list instead.
        /// </summary>
        private Dictionary<CoreObjectType, IFactory> _factories;
        private NotesManager _notesManager;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the persistent storage.
        /// </summary>
        /// <value>The persistent storage.</value>
        public IPersistentStorage PersistentStorage
        {
            get { return _persistentStorage; }
        }

        /// <summary>
        /// Gets the password manager.
        /// </summary>
        /// <value>The password manager.</value>
        public IPasswordManager PasswordManager
        {
            get { return _passwordManager; }
        }

        /// <summary>
        /// Gets the setting manager.
        /// </summary>
        /// <value>The setting manager.</value>
        public SettingsManager.SettingsManager SettingManager
        {
            get { return _settingManager; }
        }

        public NotesManager NotesManager
        {
            get { return _notesManager; }
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="PsManager"/> class.
        /// </summary>
        /// <param name="persistentStorage">The persistent storage.</param>
        /// <exception cref="System.ArgumentNullException">The parameter might not be null.</exception>
        public PsManager(IPersistentStorage persistentStorage)
        {
            // A null storage is rejected before any module or factory is built.
            if (persistentStorage == null)
            {
                throw new ArgumentNullException();
            }
            _persistentStorage = persistentStorage;

            // Modules are registered before InitFactories, which asks PSCoreModules.GetId for the
            // module id of each kind it builds a factory for.
            PSCoreModules.RegisterAllModules(_persistentStorage);
            InitFactories();
        }

        #endregion

        #region Private Init Functions

        /// <summary>
        /// Initializes the factories.
        /// </summary>
        private void InitFactories()
        {
            // The three managers are made before any factory: AddFactoryPsw hands PasswordManager
            // to its factories, and NotesManager receives this PsManager itself.
            _settingManager = new SettingsManager.SettingsManager(_persistentStorage);
            _passwordManager = new PasswordManager.PasswordManager(_persistentStorage);
            _notesManager = new NotesManager(_persistentStorage, this);
            _factories = new Dictionary<CoreObjectType, IFactory>();

            // Twenty-eight kinds get a factory. Connection and Password go through AddFactoryPsw,
            // whose DTOs must implement IEncryptData, and all others go through AddFactory.
            // Listing a kind twice would make Dictionary.Add throw ArgumentException.
            AddFactory<GroupDto>(CoreObjectType.Group);
            AddFactory<ControllerDto>(CoreObjectType.Controller);
            AddFactory<ArchiveDto>(CoreObjectType.Archive);
            AddFactory<StyleDto>(CoreObjectType.Style);
            AddFactory<AstArchiveDto>(CoreObjectType.AstArchive);
            AddFactory<TemplateDto>(CoreObjectType.Template);
            AddFactory<HmiProjectDto>(CoreObjectType.HmiProject);
            AddFactory<ManualDto>(CoreObjectType.Manual);
            AddFactory<FirmwareDto>(CoreObjectType.Firmware);
            AddFactory<GraphicFontDto>(CoreObjectType.GraphicFont);
            AddFactory<ControlWindowDto>(CoreObjectType.ControlWindow);
            AddFactory<DictionaryDto>(CoreObjectType.Dictionary);
            AddFactory<EcuFileDto>(CoreObjectType.EcuFile);
            AddFactory<ImageDto>(CoreObjectType.Image);
            AddFactory<GeneralFileDto>(CoreObjectType.GeneralFile);
            AddFactory<CloneDto>(CoreObjectType.Clone);
            AddFactory<CurvesDto>(CoreObjectType.Curve);
            AddFactoryPsw<ConnectionDto>(CoreObjectType.Connection);
            AddFactory<ConfFileDto>(CoreObjectType.ConfFile);
            AddFactory<HelpDto>(CoreObjectType.Help);
            AddFactory<QuickConnectionDto>(CoreObjectType.QuickConnection);
            AddFactoryPsw<PasswordDto>(CoreObjectType.Password);
            AddFactory<TranslationUiDto>(CoreObjectType.TranslationUi);
            AddFactory<FontDto>(CoreObjectType.Font);
            AddFactory<EcuListDto>(CoreObjectType.EcuList);
            AddFactory<FwModuleDto>(CoreObjectType.FwModule);
            AddFactory<FwExtrasDto>(CoreObjectType.FwExtras);
            AddFactory<BufferedArchiveDto>(CoreObjectType.BufferedArchive);
        }

        /// <summary>
        /// Adds the manager.
        /// </summary>
        private void AddFactory<T>(CoreObjectType type) where T : ItemDto
        {
            IFactory fact = null;
            // FactoryHelperClass decides which storage shape a kind uses. The switch maps that
            // shape to the matching generic factory, each built with the storage, the kind's
            // module id and the kind.
            FactoryType factoryType = FactoryHelperClass.GetFactoryTypeByCoreObjectType(type);

            switch (factoryType)
            {
                case FactoryType.FactoryWithFieldData:
                    fact = new FactoryWithFieldData<T>(_persistentStorage, PSCoreModules.GetId(type), type);
                    break;
                case FactoryType.FactoryStd:
                    fact = new FactoryStd<T>(_persistentStorage, PSCoreModules.GetId(type), type);
                    break;
                case FactoryType.FactoryWithLargeFieldData:
                    fact = new FactoryLargeFieldData<T>(_persistentStorage, PSCoreModules.GetId(type), type);
                    break;
            }

            // A factory type not covered by the switch, such as FactoryPsw, leaves fact null and
            // ends in an Exception built from the resource text, so construction fails instead of
            // leaving a kind without a factory.
            if (fact != null)
            {
                _factories.Add(type, fact);
            }
            else
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, Resources.UnknowFactoryTypeError, factoryType,
                    "PsManager.AddManager<T>(CoreObjectType type)"));
            }
        }

        /// <summary>
        /// Only types mapped to FactoryType.FactoryPsw are accepted. Their factory gets the password
        /// manager, so that must exist before this runs.
        /// </summary>
        private void AddFactoryPsw<T>(CoreObjectType type) where T : ItemDto, IEncryptData
        {
            IFactory fact = null;
            FactoryType factoryType = FactoryHelperClass.GetFactoryTypeByCoreObjectType(type);

            // Any factory type other than FactoryPsw leaves fact null and raises the same
            // exception as AddFactory.
            if (factoryType == FactoryType.FactoryPsw)
            {
                fact = new FactoryPsw<T>(_persistentStorage, PSCoreModules.GetId(type), type, PasswordManager);
            }

            if (fact != null)
            {
                _factories.Add(type, fact);
            }
            else
            {
                throw new Exception(string.Format(CultureInfo.InvariantCulture, Resources.UnknowFactoryTypeError, factoryType,
                    "PsManager.AddManager<T>(CoreObjectType type)"));
            }
        }
        #endregion

        /// <summary>
        /// Adds the specified item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="item">The item.</param>
        /// <param name="parents">The parents.</param>
        /// <param name="fieldData">The field data.</param>
        public bool Add(CoreObjectType type, object item, Dictionary<CoreObjectType, List<Guid>> parents = null,
            byte[] fieldData = null)
        {
            // types lists the kinds of the given parents, and their indexes are saved once the
            // item is stored. With no parents it stays empty and SaveManagers returns true.
            var types = new List<CoreObjectType>();
            if (parents != null && parents.Count != 0)
            {
                types = parents.Keys.ToList();
            }

            var tr = item as ItemDto;

            // The item is refused if it is not an ItemDto, if its proposed parents would form a
            // cycle or name an item that isn't stored, or if it already carries Childs or Parents.
            // Links may only enter through the parents argument.
            if (tr == null || !CheckOkRecParents(type, tr.Id, parents) || tr.Childs != null && tr.Childs.Count > 0
                || tr.Parents != null && tr.Parents.Count > 0)
            {
                return false;
            }
            // Parent ids are turned into stored ItemDto objects before the factory adds the item.
            // TransformIdsToRef returns null both when there are no parents and when an id is not
            // found.
            if (!_factories[type].Add(item, TransformIdsToRef(parents), fieldData))
            {
                return false;
            }

            return SaveManagers(types);
        }

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="item">The item.</param>
        /// <param name="fieldData">The field data.</param>
        /// <param name="ignoreLinks">if set to <c>true</c> [ignore links].</param>
        public bool Update(CoreObjectType type, object item, byte[] fieldData = null, bool ignoreLinks = false)
        {
            var itemDto = item as ItemDto;
            if (itemDto == null)
            {
                return false;
            }
            // The stored version of the item is looked up by id; an unknown id ends the update
            // with false.
            ItemDto tr = TransformId(type, itemDto.Id);
            // Unless ignoreLinks is set, the incoming links must match the stored ones as
            // CompareTwoLinkCollections judges them, so Update cannot be used to change links.
            if (tr == null || !ignoreLinks && (!CompareTwoLinkCollections(itemDto.Childs, tr.Childs) ||
                !CompareTwoLinkCollections(itemDto.Parents, tr.Parents)))
            {
                return false;
            }
            // With ignoreLinks, the stored links overwrite the incoming ones on the caller's
            // object before the factory sees it, so any link edits made on it are dropped.
            if (ignoreLinks)
            {
                itemDto.Parents = tr.Parents;
                itemDto.Childs = tr.Childs;
            }
            return _factories[type].Update(item, fieldData);
        }

        /// <summary>
        /// Removes an item after unlinking it from its parents. Its notes are deleted before the
        /// lookup, so they go even when the id is not found and false is returned.
        /// </summary>
        public bool Del(CoreObjectType type, Guid itemId)
        {
            var item = TransformId(type, itemId);
            NotesManager.DeleteNotes(type, itemId);
            if (item == null)
            {
                return false;
            }

            // The item's links to all its parents are dropped first and the parents' indexes are
            // saved. An item without parents goes straight to RemoveOneItem.
            List<CoreObjectType> types = item.Parents.Keys.ToList();
            if (types.Count != 0)
            {
                if (!_factories[type].DelParents(itemId, TransformIdsToRef(item.Parents)))
                {
                    return false;
                }

                if (!SaveManagers(types))
                {
                    return false;
                }
            }

            // RemoveOneItem detaches the children and deletes those that cannot stand alone.
            return RemoveOneItem(type, item);
        }

        /// <summary>
        /// Passes preItem unchanged to the kind's factory; PrepareItemBasedOnAnother passes a
        /// Func&lt;ItemDto, bool&gt; here.
        /// </summary>
        public List<object> Select(CoreObjectType type, object preItem)
        {
            // A kind that this storage keeps no module for (Language, FixedGroup) has no items.
            IFactory factory;
            return _factories.TryGetValue(type, out factory) ? factory.Select(preItem) : new List<object>();
        }

        /// <summary>
        /// Reads one item's stored field data through its kind's factory; the result is the
        /// factory's success flag.
        /// </summary>
        public bool GetFieldDataByGuid(CoreObjectType type, out byte[] fieldData, Guid itemId)
        {
            return _factories[type].GetFieldDataByGuid(out fieldData, itemId);
        }

        /// <summary>
        /// Links an existing item to more parents, but only after the cycle check in
        /// CheckOkRecParents. The indexes of the parents' kinds are saved afterwards.
        /// </summary>
        public bool AddParents(CoreObjectType itemType, Guid itemId, Dictionary<CoreObjectType, List<Guid>> parents)
        {
            if (!CheckOkRecParents(itemType, itemId, parents))
            {
                return false;
            }

            if (!_factories[itemType].AddParents(itemId, TransformIdsToRef(parents)))
                return false;

            return SaveManagers(parents.Keys.ToList());
        }

        /// <summary>
        /// Mirror of AddParents for children: CheckOkRecChilds guards against cycles, and the
        /// children's kinds have their indexes saved.
        /// </summary>
        public bool AddChilds(CoreObjectType itemType, Guid itemId, Dictionary<CoreObjectType, List<Guid>> childs)
        {
            if (!CheckOkRecChilds(itemType, itemId, childs))
            {
                return false;
            }

            if (!_factories[itemType].AddChilds(itemId, TransformIdsToRef(childs)))
                return false;

            return SaveManagers(childs.Keys.ToList());
        }

        /// <summary>
        /// DeleteParents runs the stand-alone check here, so removing all the parents of an item
        /// that cannot stand alone deletes the item itself.
        /// </summary>
        public bool DelParents(CoreObjectType itemType, Guid itemId, Dictionary<CoreObjectType, List<Guid>> parents)
        {
            return DeleteParents(itemType, itemId, parents);
        }

        public bool DelChilds(CoreObjectType itemType, Guid itemId, Dictionary<CoreObjectType, List<Guid>> childs)
        {
            if (childs == null || childs.Count == 0)
                return false;

            ItemDto trItem = TransformId(itemType, itemId);
            // Every listed child must already be linked as a child of this item.
            if (trItem == null || !CheckAllInItem(trItem.Childs, childs))
            {
                return false;
            }

            // The same one-entry link {itemType: [itemId]} is removed from each child. Because
            // DelParents runs the stand-alone check, a child left without parents that cannot
            // stand alone is deleted.
            Dictionary<CoreObjectType, List<Guid>> parentLink = CreateOneLinkList(itemType, itemId);
            foreach (var collection in childs)
            {
                // An empty list for a kind returns false, and children already handled under
                // earlier kinds are not relinked.
                if (collection.Value == null || collection.Value.Count == 0)
                {
                    return false;
                }

                foreach (var i in collection.Value)
                {
                    if (!DelParents(collection.Key, i, parentLink))
                    {
                        return false;
                    }
                }
            } 
            return true;
        }

        /// <summary>
        /// Moves one parent link of an item from one parent to another, as a delete followed by an
        /// add.
        /// </summary>
        public bool MoveLink(CoreObjectType itemType, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType,
            Guid toItemId)
        {
            Dictionary<CoreObjectType, List<Guid>> fromLink = CreateOneLinkList(fromType, fromItemId);
            Dictionary<CoreObjectType, List<Guid>> toLink = CreateOneLinkList(toType, toItemId);

            var item = TransformId(itemType, itemId);
            // Refused when toItemId of kind toType is already one of the item's parents.
            if (item == null || (item.Parents!=null && item.Parents.ContainsKey(toType) && item.Parents[toType].Contains(toItemId)))
            {
                return false;
            }

            // runCheckAlone is false so that removing the item's last parent does not delete the
            // item before the new parent is added.
            if (!DeleteParents(itemType, itemId, fromLink, false))
            {
                return false;
            }

            // If the new link can't be added (cycle, missing target, factory failure), the old
            // link is added back. The result of that restore isn't checked, and false is returned
            // either way.
            if (!AddParents(itemType, itemId, toLink))
            {
                AddParents(itemType, itemId, fromLink);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Selects the specified item type and more conditions.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        /// <param name="mainPredicate">The main predicate.</param>
        /// <param name="others">The others.</param>
        /// <returns></returns>
        public List<object> SelectComplex(CoreObjectType itemType, object mainPredicate, params DtoSelectPredicate[] others)
        {
            // With no extra predicates this is plain Select, including its empty result for kinds
            // without a factory.
            if (others == null || others.Length == 0)
            {
                return Select(itemType, mainPredicate);
            }

            // From here the dictionary indexer is used, so a kind without a factory throws
            // KeyNotFoundException.
            List<object> firstResult = _factories[itemType].Select(mainPredicate);
            if (firstResult == null || firstResult.Count == 0)
            {
                return firstResult;
            }
            List<ItemDto> result = firstResult.Cast<ItemDto>().ToList();

            // Each extra predicate narrows result further, so all of them must hold for an item to
            // stay.
            foreach (var item in others)
            {
                // If a predicate matches no item of its kind, no item can pass it and the whole
                // result is empty.
                var foundParents = _factories[item.TypePredicate].Select(item.Predicate);
                if (foundParents == null || foundParents.Count == 0)
                {
                    return new List<object>();
                }

                var allParents = foundParents.Cast<ItemDto>().ToList();

                // With IsChild, the item's children of TypePredicate must include at least one
                // matched item; otherwise the same test runs on its parents. Example: X has
                // Parents {Group:[g1]} and Y has {Group:[g2]}; a non-child predicate on Group that
                // matches only g1 keeps X and removes Y.
                if (item.IsChild)
                {
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (CheckCollectionEmpty(item.TypePredicate, result[i].Childs) || !OneInCollection(result[i].Childs[item.TypePredicate], allParents))
                        {
                            // After the removal at i, i is stepped back so the element that moved
                            // into slot i is tested too.
                            result.Remove(result[i]);
                            i--;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < result.Count; i++)
                    {
                        if (CheckCollectionEmpty(item.TypePredicate, result[i].Parents) || !OneInCollection(result[i].Parents[item.TypePredicate], allParents))
                        {
                            result.Remove(result[i]);
                            i--;
                        }
                    }
                }
            }

            return result.Cast<object>().ToList();
        }

        /// <summary>
        /// Determines whether [is password manager prepared].
        /// </summary>
        /// <returns></returns>
        public bool IsPasswordManagerPrepared()
        {
            // False when no password manager exists or when it reports that it is not prepared.
            if (_passwordManager == null || !_passwordManager.IsPasswordManagerPrepared())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copy and paste the specified item.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="copiedItemId">Returns the id of the new item.</param>
        /// <param name="addedItems">Returns the added items.</param>
        /// <param name="parents">The parents.</param>
        /// <returns></returns>
        public bool Copy(CoreObjectType type, Guid itemId, out Guid copiedItemId, out List<ListCoreItem> addedItems,
            Dictionary<CoreObjectType, List<Guid>> parents = null)
        {
            // types collects the kinds of the target parents; only their indexes are saved after a
            // successful copy.
            var types = new List<CoreObjectType>();
            if (parents != null && parents.Count != 0)
            {
                types = parents.Keys.ToList();
            }

            addedItems = new List<ListCoreItem>();
            // On failure each copy recorded so far is deleted in reverse order of creation, so
            // copied children go before the copies they hang under. The results of those Del calls
            // are not checked.
            if (!CopyItems(type, itemId, out copiedItemId, ref addedItems, parents))
            {
                for (int i = addedItems.Count-1; i >=0 ; i--)
                {
                    Del(addedItems[i].Type, addedItems[i].ItemId);
                }

                return false;
            }

            return SaveManagers(types);
        }

        /// <summary>
        /// Gets the filed data as file.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="filePath">The file path.</param>
        /// <returns></returns>
        public bool GetFieldDataAsFile(CoreObjectType type, Guid itemId, out string filePath)
        {
            // Hands the lookup to the kind's factory, which fills filePath.
            return _factories[type].GetFieldDataAsFile(itemId, out filePath);
        }

        /// <summary>
        /// Saves the filed data as file.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="item">The item.</param>
        /// <param name="parents">The parents.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="ignoreLinks">if set to <c>true</c> [ignore links].</param>
        /// <returns></returns>
        public bool SaveFieldDataAsFile(CoreObjectType type, object item,
            Dictionary<CoreObjectType, List<Guid>> parents = null, string filePath = null, bool ignoreLinks = false)
        {
            var itemDto = item as ItemDto;
            if (itemDto == null)
            {
                return false;
            }
            // Unlike Update, an id that is not yet stored is allowed. Links are compared, or
            // replaced with the stored ones, only when a stored version exists.
            ItemDto tr = TransformId(type, itemDto.Id);
            if (tr != null && !ignoreLinks)
            {
                if (!CompareTwoLinkCollections(itemDto.Childs, tr.Childs) ||
                    !CompareTwoLinkCollections(itemDto.Parents, tr.Parents))
                {
                    return false;
                }
            }

            if ((tr != null) && ignoreLinks)
            {
                itemDto.Parents = tr.Parents;
                itemDto.Childs = tr.Childs;
            }

            // The given parents are resolved to stored items before the factory saves the data
            // from filePath.
            return _factories[type].SaveFieldDataAsFile(item, TransformIdsToRef(parents), filePath);
        }


        /// <summary>
        /// Gengetrates the start state of ps.
        /// </summary>
        /// <returns>StartStateOfPs.</returns>
        public StartStateOfPs GetStartStateOfPs()
        {
            bool isCorrupted;
            StartStateOfPs state = StartStateOfPs.AllIsOk;
            // CorruptedDataOneTimeInfo is reported only when IoLayerHelper can read the
            // corrupted-load flag and it is set; a failed read counts as AllIsOk.
            // RemoveCorruptedState clears the flag.
            if (IoLayerHelper.GetFromRegistryCorruptedLoad(PersistentStorage, out isCorrupted) && isCorrupted)
            {
                state = StartStateOfPs.CorruptedDataOneTimeInfo;
            }
            return state;
        }

        /// <summary>
        /// Removes the corrupted state.
        /// </summary>
        /// <returns>System.Boolean.</returns>
        public bool RemoveCorruptedState()
        {
            return IoLayerHelper.RemoveRegistryCorruptedLoad(PersistentStorage);
        }

        #region Private Functions

        /// <summary>
        /// Checks the ok recdependences.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="parents">The parents.</param>
        private bool CheckOkRecParents(CoreObjectType type, Guid itemId, Dictionary<CoreObjectType, List<Guid>> parents)
        {
            // With no proposed parents no cycle can form, so the check passes.
            if (parents == null || parents.Count == 0)
            {
                return true;
            }

            // The item may not be its own parent.
            if (parents.ContainsKey(type) && parents[type].Exists(ById(itemId)))
            {
                return false;
            }

            // Walks up from each proposed parent through stored Parents links and fails if the
            // item turns up as any ancestor, or if a parent isn't stored. Example: if A is B's
            // parent, AddParents(A, {kindOfB:[B]}) recurses into B.Parents, finds A and returns
            // false.
            foreach (var collection in parents)
            {
                foreach (var parentId in collection.Value)
                {
                    ItemDto parent = TransformId(collection.Key, parentId);
                    if (parent == null || !CheckOkRecParents(type, itemId, parent.Parents))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks the ok recdependences.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemId">The item id.</param>
        /// <param name="childs">The childs.</param>
        private bool CheckOkRecChilds(CoreObjectType type, Guid itemId, Dictionary<CoreObjectType, List<Guid>> childs)
        {
            // Mirror of CheckOkRecParents walking down through Childs. The item may not be its own
            // child nor a descendant of any proposed child, and unknown children fail.
            if (childs == null || childs.Count == 0)
            {
                return true;
            }

            if (childs.ContainsKey(type) && childs[type].Exists(ById(itemId)))
            {
                return false;
            }

            foreach (var collection in childs)
            {
                foreach (var parentId in collection.Value)
                {
                    ItemDto child = TransformId(collection.Key, parentId);
                    if (child == null || !CheckOkRecChilds(type, itemId, child.Childs))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes an item after detaching each child from it. Children that cannot stand alone and
        /// had this item as their only parent are removed the same way, recursively.
        /// </summary>
        private bool RemoveOneItem(CoreObjectType type, ItemDto item)
        {
            // A leaf is deleted directly, with no index saving for other kinds.
            if (item.Childs == null || item.Childs.Count == 0)
            {
                return _factories[type].Delete(item.Id);
            }

            // oneRemoveOneElemLink is {type: [item.Id]}, the link removed from each child.
            var oneRemoveOneElemLink = CreateOneLinkList(type, item.Id);

            var types = item.Childs.Keys.ToList();

            for (int i = 0; i < item.Childs.Keys.Count; i++)
            {
                CoreObjectType curType = item.Childs.Keys.ElementAt(i);
                var items = item.Childs[curType];
                for (int j = 0; j < items.Count; j++)
                {
                    ItemDto itemCurType = TransformId(curType, items[j]);
                    // tmp is taken before the link is removed and is true when this item was the
                    // child's only parent. Example: child Parents {Group:[id]} against
                    // {Group:[id]} gives true, while {Group:[id], Style:[s]} gives false.
                    bool tmp = CompareTwoLinkCollections(itemCurType.Parents, oneRemoveOneElemLink);
                    if (!_factories[curType].DelParents(items[j], TransformIdsToRef(oneRemoveOneElemLink)))
                    {
                        return false;
                    }
                    // j is stepped back because the loop counts on DelParents having taken
                    // items[j] out of items, so the next id moves into slot j; the inner loop ends
                    // as items empties.
                    j--;
                    if (!itemCurType.CanBeAlone && tmp)
                    {
                        if (!RemoveOneItem(curType, itemCurType))
                        {
                            return false;
                        }
                    }
                }
                // In the same way, i is stepped back once a kind's list has emptied, counting on
                // that key leaving item.Childs.
                if (items.Count == 0)
                {
                    i--;
                }
            }

            // The return value comes from saving the indexes of the child kinds.
            _factories[type].Delete(item.Id);
            return SaveManagers(types);
        }

        /// <summary>
        /// Removes the given parent links from an item. Null or empty parents, an unknown item, or
        /// a link the item doesn't have gives false.
        /// </summary>
        private bool DeleteParents(CoreObjectType itemType, Guid itemId, Dictionary<CoreObjectType, List<Guid>> parents, bool runCheckAlone = true)
        {
            if (parents == null || parents.Count == 0)
            {
                return false;
            }
            ItemDto trItem = TransformId(itemType, itemId);
            if (trItem == null || !CheckAllInItem(trItem.Parents, parents))
            {
                return false;
            }

            // With runCheckAlone, removing all the parents of an item that cannot stand alone
            // deletes the item through Del instead.
            if (runCheckAlone && (!trItem.CanBeAlone && CompareTwoLinkCollections(trItem.Parents, parents)))
            {
                return Del(itemType, itemId);
            }

            if (!_factories[itemType].DelParents(itemId, TransformIdsToRef(parents)))
                return false;

            return SaveManagers(parents.Keys.ToList());
        }


        /// <summary>
        /// Saves the index of each listed kind's factory, and an empty list returns true. Because
        /// of &amp;&amp;, the remaining SaveIndex calls are skipped after the first failure. For
        /// [Group, Archive] with Group failing, Archive's index is not saved.
        /// </summary>
        private bool SaveManagers(List<CoreObjectType> types)
        {
            bool ok = true;
            foreach (var type in types)
            {
                ok = ok && _factories[type].SaveIndex();
            }
            return ok;
        }

        /// <summary>
        /// Copies one item and, recursively, its whole child subtree. Each copy gets a fresh id,
        /// the source's notes, and only the given links as parents. Each copy that passes all three
        /// steps is appended to addedItems so Copy can delete them on failure.
        /// </summary>
        private bool CopyItems(CoreObjectType type, Guid itemId, out Guid copiedItemId, ref List<ListCoreItem> addedItems, 
            Dictionary<CoreObjectType, List<Guid>> parents = null)
        {
            copiedItemId = Guid.NewGuid();
            ItemDto itemToUpdate;
            byte[] fieldData;
            Dictionary<CoreObjectType, List<Guid>> childs;
            // Three steps run in order: build the unlinked copy, store it under the given parents,
            // then copy the source's notes. A failure in any step returns here, before this copy
            // is put in addedItems.
            if (!PrepareItemBasedOnAnother(type, itemId, copiedItemId, out itemToUpdate, out fieldData, out childs)||
                !_factories[type].Add(itemToUpdate, TransformIdsToRef(parents), fieldData)||
                !AppendNotesFromItem(type, itemId, type, copiedItemId))
            {
                return false;
            }

            if (addedItems != null)
            {
                addedItems.Add(new ListCoreItem(type, copiedItemId));
            }

            if (childs != null && childs.Count > 0)
            {
                // Each child of the source is copied with the new copy as its only parent, which
                // builds a parallel subtree beneath it.
                Dictionary<CoreObjectType, List<Guid>> oneParentLink = CreateOneLinkList(type, copiedItemId);

                foreach (var link in childs)
                {
                    foreach (var id in link.Value)
                    {
                        Guid newGuid;
                        if (!CopyItems(link.Key, id, out newGuid, ref addedItems, oneParentLink))
                        {
                            return false;
                        }
                    }
                }

                // The new item's kind index is saved once, after all its children have been linked
                // under it.
                if (!SaveManagers(new List<CoreObjectType> { type }))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A new item of the same type that takes the source's values through UpdateMe.
        /// </summary>
        private static bool CopyObjectByUpdate(ItemDto source, out ItemDto copy)
        {
            // Activator.CreateInstance needs a public parameterless constructor on the runtime
            // type. The copy counts only when UpdateMe reports success.
            copy = source == null ? null : (ItemDto)Activator.CreateInstance(source.GetType());
            return copy != null && copy.UpdateMe(source);
        }

        private bool PrepareItemBasedOnAnother(CoreObjectType type, Guid itemId, Guid copiedItemId, out ItemDto item, 
            out byte[] fieldData, out Dictionary<CoreObjectType, List<Guid>> childs)
        {
            item = null;
            fieldData = null;
            childs = null;

            // The source is found by passing a Func<ItemDto, bool> to Select; anything other than
            // exactly one match fails.
            List<object> tmpItems = Select(type, new Func<ItemDto, bool>(t => t.Id == itemId));
            if (tmpItems == null || tmpItems.Count!=1 ||
                !CopyObjectByUpdate(tmpItems[0] as ItemDto, out item))
            {
                return false;
            }

            // The copy starts with a new id and empty link dictionaries; its links are set later
            // when the factory adds it with the given parents.
            item.Id = copiedItemId;
            item.Parents = new SerializableDictionary<CoreObjectType, List<Guid>>();
            item.Childs = new SerializableDictionary<CoreObjectType, List<Guid>>();

            // Only FactoryWithFieldData kinds have their field data fetched here; for other kinds
            // fieldData stays null.
            if (FactoryHelperClass.GetFactoryTypeByCoreObjectType(type) == FactoryType.FactoryWithFieldData)
            {
                if (!GetFieldDataByGuid(type, out fieldData, itemId))
                {
                    return false;
                }
            }
            // The children returned are the source's, so CopyItems can copy them beneath the new
            // item.
            childs = ((ItemDto) tmpItems[0]).Childs;
            return true;
        }

        private bool AppendNotesFromItem(CoreObjectType fromType, Guid fromId, CoreObjectType toType, Guid toId)
        {
            List<Note> fromNotes;
            // A source whose notes can't be read, or that has none, counts as success.
            if (!NotesManager.GetNotes(out fromNotes, fromType, fromId))
            {
                return true;
            }

            List<Note> toNotes;
            NotesManager.GetNotes(out toNotes, toType, toId);
            
            foreach (var curNote in fromNotes)
            {
                // Each note is cloned with a new id and an empty AdditionalDataList. Its
                // attachments are then re-added one by one, each with a fresh id and its raw data
                // read from the source.
                var newNote = (Note)curNote.Clone();
                newNote.AdditionalDataList = new List<AdditionalData>();
                newNote.Id = Guid.NewGuid();
                if (!NotesManager.AddNote(newNote, toType, toId))
                {
                    return false;
                }

                if (curNote.AdditionalDataList != null)
                {
                    foreach (var additionalData in curNote.AdditionalDataList)
                    {
                        byte[] noteData;
                        if (!NotesManager.GetNotesRawData(additionalData.Data, out noteData) || !NotesManager.AddDataToNote(newNote.Id, additionalData.Clone(Guid.NewGuid()), noteData))
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Turns id links into stored ItemDto objects per kind, leaving out kinds with empty lists.
        /// It returns null for null or empty input, when every list is empty, and when any id isn't
        /// found. Example: {Group:[a], Style:[]} gives {Group:[item a]}.
        /// </summary>
        private Dictionary<CoreObjectType, List<ItemDto>> TransformIdsToRef(Dictionary<CoreObjectType, List<Guid>> links)
        {
            if (links == null || links.Count == 0)
            {
                return null;
            }

            var refDicList = new Dictionary<CoreObjectType, List<ItemDto>>();

            foreach (var item in links)
            {
                if (item.Value != null && item.Value.Count > 0)
                {
                    refDicList.Add(item.Key, new List<ItemDto>());

                    foreach (var itemId in item.Value)
                    {
                        ItemDto curItem = TransformId(item.Key, itemId);
                        if (curItem == null)
                        {
                            return null;
                        }

                        refDicList[item.Key].Add(curItem);
                    }
                }
            }

            if (refDicList.Count == 0)
            {
                return null;
            }
            return refDicList;
        }

        private ItemDto TransformId(CoreObjectType type, Guid itemId)
        {
            return _factories[type].TransformId(itemId);
        }

        /// <summary>
        /// Tells whether every link in first appears in second, with equal counts per kind; two
        /// nulls match and one null doesn't. Keys found only in second are not examined, so
        /// {Group:[a]} against {Group:[a], Style:[b]} gives true. A kind with an empty list in
        /// first matches a missing kind.
        /// </summary>
        private bool CompareTwoLinkCollections(Dictionary<CoreObjectType, List<Guid>> first, Dictionary<CoreObjectType, List<Guid>> second)
        {
            if (first == null && second == null)
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            foreach (var types in first)
            {
                if (!second.ContainsKey(types.Key) && types.Value.Count != 0 ||
                    second.ContainsKey(types.Key) && types.Value.Count != second[types.Key].Count)
                {
                    return false;
                }

                foreach (var items in types.Value)
                {
                    if (!second[types.Key].Exists(ById(items)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// True when the dictionary is null, lacks the kind, or has an empty list for it.
        /// SelectComplex then drops the item without indexing a missing key.
        /// </summary>
        private bool CheckCollectionEmpty(CoreObjectType type, Dictionary<CoreObjectType, List<Guid>> collection)
        {
            if (collection == null || !collection.Keys.Contains(type) || collection[type].Count == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// True when any id in mainOne belongs to one of the given items; an empty mainOne gives
        /// false.
        /// </summary>
        private bool OneInCollection(List<Guid> mainOne, List<ItemDto> inThisList)
        {
            foreach (var id in mainOne)
            {
                if (inThisList.Exists(ByIdDto(id)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when every id in collection, kind by kind, is already among itemList's links, and
        /// an empty collection gives true. DeleteParents and DelChilds use it so that only existing
        /// links are removed.
        /// </summary>
        private bool CheckAllInItem(Dictionary<CoreObjectType, List<Guid>> itemList, Dictionary<CoreObjectType, List<Guid>> collection)
        {
            foreach (var type in collection)
            {
                if (!itemList.ContainsKey(type.Key))
                {
                    return false;
                }

                foreach (var ids in type.Value)
                {
                    if (!itemList[type.Key].Exists(ById(ids)))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Builds a one-kind, one-id link such as {Group:[id]}, the shape used to add or remove a
        /// single parent link.
        /// </summary>
        private Dictionary<CoreObjectType, List<Guid>> CreateOneLinkList(CoreObjectType type, Guid itemId)
        {
            var copyDependences = new Dictionary<CoreObjectType, List<Guid>>
            {
                {type, new List<Guid>()}
            };
            copyDependences[type].Add(itemId);
            return copyDependences;
        }

        #endregion

        #region Public static functions

        /// <summary>
        /// Predicate over untyped select results. Each element is cast to ItemDto, so any other
        /// object throws InvalidCastException.
        /// </summary>
        public static Predicate<Object> ByItemId(Guid itemId)
        {
            return items => ((ItemDto)items).Id == itemId;
        }

        private static Predicate<ItemDto> ByIdDto(Guid itemId)
        {
            return items => items.Id == itemId;
        }

        /// <summary>
        /// Used with List&lt;Guid&gt;.Exists to find an id inside a link list.
        /// </summary>
        internal static Predicate<Guid> ById(Guid itemId)
        {
            return items => items == itemId;
        }

        #endregion
    }
}
