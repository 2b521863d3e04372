namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    using FenteVo.Cooperation.Logging;
    using FenteVo.PersistentStorage.Logging;
    using FenteVo.PersistentStorage.Server.Logging;

    /// <summary>
    /// Type ItemStreamUsedException used if an item should be locked for the exclusive management, but it is already used for the other operation.
    /// </summary>
    public class ItemStreamUsedException : Exception
    {
        /// <summary>
        /// Initialize class ItemStreamUsedException.
        /// </summary>
        public ItemStreamUsedException()
        {
        }

        /// <summary>
        /// Initialize class ItemStreamUsedException.
        /// </summary>
        /// <param name="message">Message which includes description of the class.</param>
        public ItemStreamUsedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize class ItemStreamUsedException.
        /// </summary>
        /// <param name="moduleId">Module Id, where item was requested.</param>
        /// <param name="itemId">Id of requested item, id was used for the other opperations.</param>
        public ItemStreamUsedException(Guid moduleId, Guid itemId)
            : base(string.Format(Properties.Resources.exceptionItemUsed, moduleId, itemId))
        {
        }
    }

    /// <summary>
    /// Type XmlDefaultConfigFileException used if an item with IdDefault equal is created another item with IdDefault equal.
    /// </summary>
    public class XmlDefaultConfigFileException : Exception
    {
        /// <summary>
        /// Initialize class XmlDefaultConfigFileException.
        /// </summary>
        public XmlDefaultConfigFileException()
        {
        }

        /// <summary>
        /// Initialize class XmlDefaultConfigFileException.
        /// </summary>
        /// <param name="message">Message which includes description of the class.</param>
        public XmlDefaultConfigFileException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initialize class XmlDefaultConfigFileException.
        /// </summary>
        /// <param name="moduleId">Module Id, where item was requested.</param>
        /// <param name="itemId">Id of requested item, id was used for the other opperations.</param>
        public XmlDefaultConfigFileException(Guid moduleId, Guid itemId)
            : base(string.Format(Properties.Resources.exceptionDefaultConfigFile, moduleId, itemId))
        {
        }
    }

    /// <summary>
    /// Class FilePersistentStorage for manage persistent storage in file system.
    /// </summary>
    public sealed class FilePersistentStorage : IPersistentStorage, IDisposable, FenteVo.PersistentStorageModules.Dto.Logging.ILoggingService
    {
        /// <summary>
        /// Private variable for read only storage type string value "FileSystem".
        /// </summary>
        private const string PSType = "FileSystem";

        /// <summary>
        /// Private readonly variable form persistent storage path.
        /// </summary>
        internal readonly string PSPath;

        /// <summary>
        /// Constains configuration of the persistent storage.
        /// </summary>
        private readonly PSConfiguration _configuration;

        /// <summary>
        /// List of all modules in the persistent storage.
        /// </summary>
        internal readonly List<PSModule> Modules;

        /// <summary>
        /// Initializes a new instance of the <see cref="FilePersistentStorage"/> class.
        /// </summary>
        /// <param name="pathToPs">Path to persistent storage.</param>
        public FilePersistentStorage(string pathToPs)
        {
            // Modules and PSPath are assigned before this instance is handed to PSConfiguration.
            // Anything the configuration reads from the instance during construction is therefore
            // already set.
            this.Modules = new List<PSModule>();
            this.Status = PSConstants.PSStatusType.NotConnected;
            this.LastOperationStatus = PSConstants.PSOperationStatus.Successfull;
            // A relative path is resolved against the current working directory. Module folders
            // are later built with Path.Combine on this value, and duplicates are detected by
            // comparing those combined strings.
            this.PSPath = Path.GetFullPath(pathToPs);
            this._configuration = new PSConfiguration(this);
        }

        /// <summary>
        /// Destructor of class FilePersistentStorage.
        /// </summary>
        ~FilePersistentStorage()
        {
            this.Dispose();
        }

        /// <summary>
        /// Gets or sets current status of the persistent storage.
        /// </summary>
        public PSConstants.PSStatusType Status
        {
            get
            {
                return this._status;
            }

            internal set
            {
                // The event fires only on a real change, and before _status is assigned. A handler
                // that reads Status therefore still sees the old value.
                if ((this.PersistentStorageStatusChanged != null) &&
                    (this._status != value))
                {
                    this.PersistentStorageStatusChanged.Invoke(this, value);
                }

                this._status = value;
            }
        }

        /// <summary>
        /// Gets or sets value of the last operation of the persistent storage.
        /// </summary>
        public PSConstants.PSOperationStatus LastOperationStatus { get; internal set; }

        /// <summary>
        /// Event handler raised when status of a persistent storage is changed.
        /// </summary>
        public event PSConstants.ChangedEventHandler PersistentStorageStatusChanged;

        /// <summary>
        /// Frees the allocated memory.
        /// </summary>
        public void Dispose()
        {
            // After this, lookups by module id find nothing, including the Guid.Empty module.
            this.Modules.Clear();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Connects to the persistent storage.
        /// </summary>
        public void Connect()
        {
            // Connect is allowed only from NotConnected. A second call logs a critical error and
            // leaves Status unchanged.
            if (this.Status != PSConstants.PSStatusType.NotConnected)
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                this.LogMessage(Properties.Resources.rsPSConnectError, LogLevel.Error);
                return;
            }

            // The module with Guid.Empty is rooted at PSPath itself, because Path.Combine with an
            // empty string returns the first path. It uses the "xml" extension. Public callers can
            // never reach it, because the module-id check rejects Guid.Empty. If creation fails,
            // Status stays NotConnected and Connect can be called again.
            if (this.CreateModule(string.Empty, "xml", Guid.Empty))
            {
                this.LogMessage(Properties.Resources.rsPSConnectOk, LogLevel.Info);
                // Status reaches Ready only through Inicialize. Until then, every public operation
                // fails its base check with PSNotReady.
                this.Status = PSConstants.PSStatusType.NotInicialized;
            }
        }

        /// <summary>
        /// Inicializes the persistent storage.
        /// </summary>
        public void Inicialize()
        {
            // Inicialize requires a successful Connect first.
            if (this.Status != PSConstants.PSStatusType.NotInicialized)
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                this.LogMessage(Properties.Resources.rsPSInicializeError, LogLevel.Error);
                return;
            }

            // If loading fails, Status stays NotInicialized so Inicialize can be retried.
            // LastOperationStatus is left as set by the loader.
            if (this._configuration.LoadXmlConfig())
            {
                this.Status = PSConstants.PSStatusType.Ready;
                this.LastOperationStatus = PSConstants.PSOperationStatus.Successfull;
            }
        }

        /// <summary>
        /// Check if the extension is valid.
        /// </summary>
        /// <param name="ext">Extension, string withou .</param>
        /// <returns>True if the extension is valid, else false.</returns>
        private static bool IsValidExtension(string ext)
        {
            // The extension is valid only if it survives a round trip through Path. For example,
            // "dat" gives "testFileName.dat", with ".dat" as the extension and "testFileName" as
            // the name, so it passes. "tar.gz" fails because the extension comes back as ".gz". An
            // empty or null extension leaves a trailing dot, whose extension is empty rather than
            // ".", so it fails too.
            string s = "testFileName." + ext;
            return Path.GetFileNameWithoutExtension(s).Equals("testFileName") && Path.GetExtension(s) == ("." + ext);
        }

        /// <summary>
        /// Method for register new persistent storage module.
        /// </summary>
        /// <param name="uri">Uri path to existing persistent storage.</param>
        /// <param name="extension">Extension of the module.</param>
        /// <param name="moduleId">Module Id.</param>
        /// <returns>Value true if is module registered, else false.</returns>
        public bool RegisterPSModule(string uri, string extension, Guid moduleId)
        {
            string strError = this.CheckBaseParamsError();
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseRegister, strError), LogLevel.Error);
                return false;
            }

            if (!IsValidExtension(extension))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSUnvalidModuleExtension, extension, moduleId), LogLevel.Info);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // "temp" is reserved. string.Equals is ordinal and case-sensitive, so only that exact
            // spelling is refused here.
            if (extension.Equals("temp"))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSReserveModuleExtension, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // This runs after the checks above, so a duplicate id is reported only for a
            // well-formed extension.
            if (this.IsModuleRegistred(moduleId))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSModuleIsRegistred, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // No two module ids may share the same folder and extension. The uri is combined with
            // PSPath exactly as CreateModule does, so the strings are comparable.
            var foundModule = this.Modules.Find(ByModuleParams(Path.Combine(this.PSPath, uri), extension));
            if (foundModule != null)
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSModuleParamsAreRegistred, uri, extension), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // The configuration is touched only when the in-memory module was created, because &&
            // short-circuits.
            if (this.CreateModule(uri, extension, moduleId) && this._configuration.InsertModule(moduleId))
            {
                return true;
            }

            this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
            return false;
        }

        /// <summary>
        /// Create a new persistent storage module object and add to list.
        /// </summary>
        /// <param name="uri">Add path.</param>
        /// <param name="extension">Add extension.</param>
        /// <param name="moduleId">Module Id.</param>
        /// <returns>True if create is without error else false.</returns>
        internal bool CreateModule(string uri, string extension, Guid moduleId)
        {
            if (string.IsNullOrEmpty(this.PSPath))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSPathError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            var m = new PSModule(Path.Combine(this.PSPath, uri), extension, moduleId);
            // A newly built module is accepted only when it reports Guid.Empty as registered. That
            // answer is what this class takes as proof that the module was set up.
            if (!m.IsItemRegistred(Guid.Empty))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSModuleCreateError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // The module's log output is routed into this storage's logger before the module
            // becomes reachable through Modules.
            m.ModuleMessageLogger += this.LogMessage;
            this.Modules.Add(m);
            return true;
        }

        /// <summary>
        /// Forces loading module items into module.
        /// </summary>
        /// <param name="moduleId">Module identification.</param>
        internal void ModuleLoadItems(Guid moduleId)
        {
            // The caller must pass a registered module id. Find returns null for an unknown id,
            // and nothing here checks for that.
            this.Modules.Find(ByModuleID(moduleId)).LoadAllItems();
        }

        /// <summary>
        /// Method for unregister a persistent storage module.
        /// </summary>
        /// <param name="moduleId">Module Id to be unregister from persistent storage.</param>
        /// <param name="forceUnregister">Force to unregister module despite error that item is used</param>
        public void UnregisterPSModul(Guid moduleId, bool forceUnregister = false)
        {
            string strError = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseUnregister, strError), LogLevel.Error);
                return;
            }

            // The module leaves the list and the configuration only after all its items were
            // removed. forceUnregister is passed down so items with open streams can still be
            // removed.
            if (this.Modules.Find(ByModuleID(moduleId)).RemoveAllItems(forceUnregister))
            {
                this.Modules.RemoveAll(ByModuleID(moduleId));
                if (this._configuration.RemoveModule(moduleId))
                {
                    this.LogMessage(string.Format(Properties.Resources.rsPSModuleUnRegisterOk, moduleId), LogLevel.Info);
                }
                else
                {
                    this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                }
            }
            else
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSModuleUnRegisterError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
            }
        }

        /// <summary>
        /// Method for registration check of module.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <returns>Returns true when moduleId is registered in this PersistentStorage.</returns>
        public bool IsModuleRegistred(Guid moduleId)
        {
            string strError = this.CheckBaseParamsError();
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseIsModuleRegistered, strError), LogLevel.Error);
                return false;
            }

            return this.Modules.Exists(ByModuleID(moduleId));
        }

        /// <summary>
        /// Method to get item stream from item ID.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Return null if error, else item as stream.</returns>
        public Stream GetItemStream(Guid moduleId, Guid itemId)
        {
            // The default checkUse of true means an item whose stream is already open is refused
            // with ItemUsed.
            string strError = this.CheckBaseParamsError(moduleId, itemId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseGetItemStream, strError), LogLevel.Error);
                return null;
            }

            return this.GetStream(moduleId, itemId);
        }

        /// <summary>
        /// Method to get stream from item ID.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Return null if error, else item as stream.</returns>
        internal Stream GetStream(Guid moduleId, Guid itemId)
        {
            Stream s = this.Modules.Find(ByModuleID(moduleId)).GetItemStream(itemId, true);
            if (s == null)
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemStreamError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
            }

            return s;
        }

        /// <summary>
        /// Method to create new stream for save item.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id, if set GUID.Empty then PersistenStorage create new identificator for item and future access.</param>
        /// <returns>Returns null if error, else item as stream.</returns>
        public Stream CreateItemStream(Guid moduleId, ref Guid itemId)
        {
            string strError = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseCreateItemStream, strError), LogLevel.Error);
                return null;
            }

            // Guid.Empty asks the module to generate a new id. A caller-supplied id must not
            // already exist in the module.
            if ((itemId != Guid.Empty) && this.IsItemRegistred(moduleId, itemId))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemIsRegistred, itemId, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return null;
            }

            var s = this.Modules.Find(ByModuleID(moduleId)).CreateItemStream(ref itemId);
            // The id is written back through ref. If it is still Guid.Empty, the creation counts
            // as failed even when a stream was returned.
            if ((s == null) || (itemId == Guid.Empty))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemStreamCreateError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return null;
            }

            if (!this._configuration.InsertItem(moduleId, itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                // The stream just opened is closed so the item is not left marked as in use.
                // CloseItemStream skips the use check, so it accepts the open item.
                this.CloseItemStream(moduleId, itemId);
                return null;
            }

            return s;
        }

        /// <summary>
        /// Method to close opened stream.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        public void CloseItemStream(Guid moduleId, Guid itemId)
        {
            // The use check is skipped because closing is meant precisely for items whose stream
            // is open. With the check on, every open item would be refused.
            string strError = this.CheckBaseParamsError(moduleId, itemId, false);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseCloseItemStream, strError), LogLevel.Error);
                return;
            }

            this.CloseStream(moduleId, itemId);
        }

        /// <summary>
        /// Method to close opened stream.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        internal void CloseStream(Guid moduleId, Guid itemId)
        {
            if (!this.Modules.Find(ByModuleID(moduleId)).CloseItemStream(itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                this.LogMessage(string.Format(Properties.Resources.rsPSItemStreamCloseError, moduleId), LogLevel.Error);
            }
        }

        /// <summary>
        /// Method to check stream is open during used.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Returns true if item stream is not open.</returns>
        public bool IsItemFree(Guid moduleId, Guid itemId)
        {
            // This must pass false for checkUse. With the default of true, the check would call
            // IsItemFree again, and the two calls would recurse without end.
            string strError = this.CheckBaseParamsError(moduleId, itemId, false);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseIsItemFree, strError), LogLevel.Error);
                return false;
            }

            return this.Modules.Find(ByModuleID(moduleId)).IsItemFree(itemId);
        }

        /// <summary>
        /// Method to check register view of item.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Returns true if item is registered in the module.</returns>
        public bool IsItemRegistred(Guid moduleId, Guid itemId)
        {
            // Only the module is checked here. The item-level check itself calls IsItemRegistred,
            // so using it here would recurse without end.
            string strError = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseIsItemRegistered, strError), LogLevel.Error);
                return false;
            }

            return this.Modules.Find(ByModuleID(moduleId)).IsItemRegistred(itemId);
        }

        /// <summary>
        /// Remove item from persistent storage.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <param name="forceUnregister">Force to unregister item despite error that is used.</param>
        /// <returns>Returns true if removing was successful, else false.</returns>
        public bool RemoveItem(Guid moduleId, Guid itemId, bool forceUnregister = false)
        {
            // A forced removal skips the use check, so an item with an open stream can still be
            // removed.
            string strError = this.CheckBaseParamsError(moduleId, itemId, !forceUnregister);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseRemoveItem, strError), LogLevel.Error);
                return false;
            }

            if (!this.Modules.Find(ByModuleID(moduleId)).RemoveItem(itemId, forceUnregister))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemRemoveError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // The module drops the item first, and the configuration entry is removed afterwards.
            if (!this._configuration.RemoveItem(moduleId, itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method for gets items from persistent storage as byte array.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Return byte[] if succesfull, else null.</returns>
        public byte[] GetItemBytes(Guid moduleId, Guid itemId)
        {
            string strError = this.CheckBaseParamsError(moduleId, itemId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseGetItemBytes, strError), LogLevel.Error);
                return null;
            }

            return this.GetBytes(moduleId, itemId);
        }

        /// <summary>
        /// Method for gets items from persistent storage as byte array.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <returns>Return byte[] if succesfull, else null.</returns>
        internal byte[] GetBytes(Guid moduleId, Guid itemId)
        {
            byte[] b = this.Modules.Find(ByModuleID(moduleId)).GetItemBytes(itemId);
            if (b == null)
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemBytesGetError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
            }

            return b;
        }

        /// <summary>
        /// Save item from byte[] to persistent storage.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id, use Guid.Empty if method create new unique GUID itemId.</param>
        /// <param name="buffer">Save byte[] buffer.</param>
        /// <returns>Returns true if saving process was successful.</returns>
        public bool SaveItemBytes(Guid moduleId, ref Guid itemId, byte[] buffer)
        {
            string strError = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseSaveItemBytes, strError), LogLevel.Error);
                return false;
            }

            // A null buffer is reported only through the NullBuffer status, without a log entry.
            // An empty array is not rejected here.
            if (buffer == null)
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.NullBuffer;
                return false;
            }

            // These rules match CreateItemStream: Guid.Empty means a new id will be generated, and
            // an explicit id must be unused.
            if ((itemId != Guid.Empty) && this.IsItemRegistred(moduleId, itemId))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemIsRegistred, itemId, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            if (!this.Modules.Find(ByModuleID(moduleId)).SaveItemBytes(ref itemId, buffer) || (itemId == Guid.Empty))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemBytesSaveError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            // The save counts as successful only once the configuration also records the new id.
            if (!this._configuration.InsertItem(moduleId, itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Method to update item with specific ItemId.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <param name="buffer">Save byte[] buffer.</param>
        /// <returns>Return true if successful, else false.</returns>
        public bool UpdateItemBytes(Guid moduleId, Guid itemId, byte[] buffer)
        {
            string strError = this.CheckBaseParamsError(moduleId, itemId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseUpdateItemBytes, strError), LogLevel.Error);
                return false;
            }

            if (buffer == null)
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.NullBuffer;
                return false;
            }

            // The item must be registered and free, as enforced by the default checkUse. The id
            // does not change, so the configuration is not updated.
            if (!this.Modules.Find(ByModuleID(moduleId)).UpdateItemBytes(itemId, buffer))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemBytesUpdateError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reimplementation of IPersistentStorage.
        /// </summary>
        /// <param name="module">Module GUID.</param>
        public void DeleteFieldData(Guid module)
        {
            var strError = this.CheckBaseParamsError(module);
            if (!string.IsNullOrEmpty(strError))
            {
                // Unlike the other operations, a failed precondition is logged as a Warning here.
                this.LogObjectMessage(this, strError, LogLevel.Warning);
                return;
            }

            // The file the module reports for Guid.Empty is kept, and every other file in the
            // module folder is deleted. Directory.GetFiles lists only the top folder, so
            // subfolders and their files remain.
            var indexFilePath = this.GetUri(module, Guid.Empty, true);
            var moduleUri = this.Modules.Find(p => p.ModuleId == module).Uri;
            try
            {
                Directory.GetFiles(moduleUri)
                    .Where(filePath => filePath != indexFilePath)
                    .ToList()
                    .ForEach(filePath =>
                        {
                            // Each file has its own try block, so one undeletable file does not
                            // stop the rest. The outer catch covers failures such as listing the
                            // folder itself.
                            try
                            {
                                File.Delete(filePath);
                            }
                            catch (Exception e)
                            {
                                // No level is passed here, so this is logged at the default level
                                // of Info.
                                this.LogObjectMessage(this, string.Format(Properties.Resources.FileDeleteError, filePath, e.Message));
                            }
                        });
            }
            catch (Exception e)
            {
                this.LogObjectMessage(this, string.Format(Properties.Resources.DeleteFieldDataError, e.Message));
            }
        }

        /// <summary>
        /// Method to get uri of item.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <param name="itemId">Item Id.</param>
        /// <param name="uriAsFileSystem">Force a path as windows file system path.</param>
        /// <returns>Uri as string.</returns>
        public string GetUri(Guid moduleId, Guid itemId, bool uriAsFileSystem = false)
        {
            // The default checkUse of true means a URI is refused for an item whose stream is
            // open.
            string strError = this.CheckBaseParamsError(moduleId, itemId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseGetUri, strError), LogLevel.Error);
                return null;
            }

            string uri = this.Modules.Find(ByModuleID(moduleId)).GetUri(itemId, uriAsFileSystem);
            if (string.IsNullOrEmpty(uri))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSItemUriError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return null;
            }

            return uri;
        }

        /// <summary>
        /// Method to get id of all items in module.
        /// </summary>
        /// <param name="moduleId">Module Id.</param>
        /// <returns>Returns Guid[] array of ItemIds in current module.</returns>
        public Guid[] GetModuleItems(Guid moduleId)
        {
            string strError = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(strError))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSBaseGetModuleItems, strError), LogLevel.Error);
                return null;
            }

            var items = this.Modules.Find(ByModuleID(moduleId)).GetModuleItems();
            // A module with no items is treated as an error, and null is returned rather than an
            // empty array. Callers see PersistentStorageError in both cases.
            if ((items == null) || (items.Length == 0))
            {
                this.LogMessage(string.Format(Properties.Resources.rsPSGetItemsError, moduleId), LogLevel.Error);
                this.LastOperationStatus = PSConstants.PSOperationStatus.PersistentStorageError;
                return null;
            }

            return items;
        }

        /// <summary>
        /// Return name of the persistent storage.
        /// </summary>
        /// <returns>Name of the ps as string.</returns>
        public override string ToString()
        {
            // This returns the storage type name, not the path.
            return PSType;
        }

        /// <summary>
        /// Method to select specific module.
        /// </summary>
        /// <param name="moduleId">Module Id to be selected.</param>
        /// <returns>Returns true when moduleId is registered in this PersistentStorage.</returns>
        internal static Predicate<PSModule> ByModuleID(Guid moduleId)
        {
            // List.Find returns the first module with this id, or null when none matches.
            return moduls => moduls.ModuleId == moduleId;
        }

        /// <summary>
        /// Method to select specific module by params.
        /// </summary>
        /// <param name="uri">Uri parametr.</param>
        /// <param name="extension">Extension param.</param>
        /// <returns>Returns true when parameters matched.</returns>
        internal static Predicate<PSModule> ByModuleParams(string uri, string extension)
        {
            // Both values are compared as ordinal strings. The uri must already be combined with
            // PSPath to match the stored value.
            return moduls => moduls.Uri == uri && moduls.Extension == extension;
        }

        /// <summary>
        /// Check base for next process in persistent storage module.
        /// Check if module is ready.
        /// </summary>
        /// <returns>String empty if base checking is ok without error, else return error description as string.</returns>
        private string CheckBaseParamsError()
        {
            // Every public operation passes through this first, and it resets LastOperationStatus
            // to Successfull. Nested checks such as IsModuleRegistred or IsItemRegistred reset it
            // again, so an error status must be assigned after those calls return, never before.
            this.LastOperationStatus = PSConstants.PSOperationStatus.Successfull;
            if (this.Status == PSConstants.PSStatusType.Ready)
            {
                return string.Empty;
            }

            this.LastOperationStatus = PSConstants.PSOperationStatus.PSNotReady;
            return Properties.Resources.rsPSNotReady;
        }

        /// <summary>
        /// Check base for next process in persistent storage module with check ModuleId.
        /// Check if moduleId is empty or isn't registered.
        /// </summary>
        /// <param name="moduleId">Checked module id.</param>
        /// <returns>String empty if base checking is ok without error, else return error description as string.</returns>
        private string CheckBaseParamsError(Guid moduleId)
        {
            string s = this.CheckBaseParamsError();
            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }

            // Guid.Empty is the id of the module that Connect creates. Rejecting it here keeps
            // that module out of every public item and module operation, including unregistering.
            if (moduleId.Equals(Guid.Empty))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.ModuleIDNotFound;
                return string.Format(Properties.Resources.rsPSModuleEmptyAccess, moduleId);
            }

            // IsModuleRegistred resets LastOperationStatus to Successfull. That is why
            // ModuleIDNotFound is assigned below, after the call.
            if (this.IsModuleRegistred(moduleId))
            {
                return string.Empty;
            }

            this.LastOperationStatus = PSConstants.PSOperationStatus.ModuleIDNotFound;
            return string.Format(Properties.Resources.rsPSModuleNotRegistred, moduleId);
        }

        /// <summary>
        /// Check base for next process in persistent storage module with check ModuleId and ItemId.
        /// Check if moduleId is empty or isn't registered, itemId isn't registered and also if itemId is ready.
        /// </summary>
        /// <param name="moduleId">Checked module id.</param>
        /// <param name="itemId">Checked item id.</param>
        /// <param name="checkUse">Parameter false, if item stream doesn't care in used status check.</param>
        /// <returns>String empty if base checking is ok without error, else return error description as string.</returns>
        private string CheckBaseParamsError(Guid moduleId, Guid itemId, bool checkUse = true)
        {
            string s = this.CheckBaseParamsError(moduleId);
            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }

            if (!this.IsItemRegistred(moduleId, itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.ItemIDNotFound;
                return string.Format(Properties.Resources.rsPSItemNotRegistred, itemId, moduleId);
            }

            // checkUse is false only for operations that must work on an open item: closing,
            // freeing and forced removal.
            if (checkUse && !this.IsItemFree(moduleId, itemId))
            {
                this.LastOperationStatus = PSConstants.PSOperationStatus.ItemUsed;
                return string.Format(Properties.Resources.rsPSItemNotFree, itemId, moduleId);
            }

            return string.Empty;
        }

        /// <summary>
        /// Writes message with defined log level.
        /// </summary>
        /// <param name="sender">Reference to object instance from which message is logged.</param>
        /// <param name="text">Message text to logging.</param>
        /// <param name="level">Logging level.</param>
        public void LogObjectMessage(object sender, string text, LogLevel level = LogLevel.Info)
        {
            this._logger.LogMessage(sender, level, text, null);
        }

        /// <summary>
        /// Writes message with defined log level.
        /// </summary>
        /// <param name="text">Message text to logging.</param>
        /// <param name="level">Logging level.</param>
        internal void LogMessage(string text, LogLevel level = LogLevel.Info)
        {
            this.LogObjectMessage(this, text, level);
        }

        /// <summary>
        /// Private variable with log object.
        /// </summary>
        private readonly ILogger _logger = PsLogger.Instance;

        /// <summary>
        /// Current status of the persistent storage.
        /// </summary>
        private PSConstants.PSStatusType _status;

        /// <summary>
        /// Implements <see cref="FenteVo.PersistentStorageModules.Dto.Logging.ILoggingService.GetLoggingLevel"/>.
        /// </summary>
        /// <returns>Current logging level <see cref="LoggingLevel"/>.</returns>
        public LoggingLevel GetLoggingLevel()
        {
            // The level is read from and written to the static LoggingOperations, so it is not
            // held by this instance.
            log4net.Core.Level loggingLevel = LoggingOperations.GetLoggingLevel();
            return LoggingLevelConverter.ToDataContractType(loggingLevel);
        }

        /// <summary>
        /// Implements <see cref="FenteVo.PersistentStorageModules.Dto.Logging.ILoggingService.SetLoggingLevel"/>.
        /// </summary>
        /// <param name="valueToSet">Logging level <see cref="LoggingLevel"/> to set.</param>
        public void SetLoggingLevel(LoggingLevel valueToSet)
        {
            log4net.Core.Level loggingLevel = LoggingLevelConverter.ToLog4NetType(valueToSet);
            LoggingOperations.SetLoggingLevel(loggingLevel);
        }

        /// <summary>
        /// Implements <see cref="FenteVo.PersistentStorageModules.Dto.Logging.ILoggingService.GetLoggingDirectory"/>.
        /// </summary>
        /// <returns>Returns directory where logs files are stored at.</returns>
        public string GetLoggingDirectory()
        {
            return LoggingOperations.LoggingDirectory;
        }
    }
}
