/*
 * Adapts the SettingsStorage contract to the persistent storage. On construction it makes sure a
 * module with a fixed GUID, URI and extension is registered. It then hands every read, write and
 * id listing to a PersistantStorageSettingsWorker bound to that module.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.PersistentStorage.Logging;
using LogLevel = FenteVo.PersistentStorage.Logging.LogLevel;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    class PersistantStorageSettings : SettingsStorage
    {
        #region FIELDS
        private const string ModuleUri = "settingsManager";
        private const string ModuleExtension = "set";
        private readonly IPersistentStorage _persistantStorage;

        private PersistantStorageSettingsWorker _persistantStorageSettingsWorker;
        /// <summary>
        /// Fixed module identity. The worker finds its index and settings items under this GUID, so
        /// a different value would not see previously stored settings.
        /// </summary>
        private readonly Guid _moduleGuid = new Guid("e6ba516e-1b8d-486d-9d4c-cdb05de04c94");
        private const string CanNotRegisterModule = "Can not register module for SettingsManager";
        #endregion

        #region CONCTRUCTORS

        public PersistantStorageSettings(IPersistentStorage persistantStorage)
        {
            _persistantStorage = persistantStorage;
            InitInPersistantStorage();
        }
        #endregion

        #region PRIVATE
        private void InitInPersistantStorage()
        {
            // Registration is attempted only when the module is not already registered. If
            // registering fails, the error is logged and the constructor throws, so no instance
            // exists without a worker.
            if (!_persistantStorage.IsModuleRegistred(_moduleGuid) && !_persistantStorage.RegisterPSModule(ModuleUri, ModuleExtension, _moduleGuid))
            {
                _persistantStorage.LogObjectMessage(this, CanNotRegisterModule, LogLevel.Error);
                throw new Exception(CanNotRegisterModule);
            }
            _persistantStorageSettingsWorker = new PersistantStorageSettingsWorker(_persistantStorage, _moduleGuid);
        }
        #endregion

        #region INTERNAL
        protected override bool GetStream(out MemoryStream ms, string itemId, Guid productGuid = new Guid())
        {
            return _persistantStorageSettingsWorker.GetStream(out ms, itemId, productGuid);
        }

        protected override bool SaveStream(MemoryStream ms, string itemId, Guid productGuid = new Guid())
        {
            return _persistantStorageSettingsWorker.SaveStream(ms, itemId, productGuid);
        }
        protected override bool GetItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
        {
            return _persistantStorageSettingsWorker.GetItemIds(out itemIdList, productGuid);
        }


        #endregion


    }
}
