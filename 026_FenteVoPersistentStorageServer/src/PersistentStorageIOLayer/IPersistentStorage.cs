/*
 * Declares the storage layer the factories work through. It reports a status, raising an event
 * when it changes, and groups items under module ids, each module registered with a uri and an
 * extension. Items in a module are reached by id as streams, byte arrays or a uri. The factories
 * here check that Status is Ready before password work and keep field data as module items through
 * IsItemRegistred, SaveItemBytes, UpdateItemBytes and RemoveItem.
 */
using System;
using System.IO;
using FenteVo.PersistentStorageModules.Dto.Logging;

namespace FenteVo.PersistentStorage.Server.PersistentStorageIOLayer
{
    public interface IPersistentStorage : IDisposable, ILoggingService
    {
        PSConstants.PSStatusType Status { get; }

        PSConstants.PSOperationStatus LastOperationStatus { get; }

        event PSConstants.ChangedEventHandler PersistentStorageStatusChanged;

        string ToString();

        void Connect();

        void Inicialize();


        void DeleteFieldData(Guid module);



        ////////////////////////////////////////////////////////////////////////////////////////////////////
        //MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//MODULS//
        ////////////////////////////////////////////////////////////////////////////////////////////////////

        bool RegisterPSModule(string uri, string extension, Guid moduleId);

        void UnregisterPSModul(Guid moduleId, bool forceUnregister = false);

        bool IsModuleRegistred(Guid moduleId);

        Stream GetItemStream(Guid moduleId, Guid itemId);

        /// <summary>
        /// The item id is passed by ref, as in SaveItemBytes, so the implementation can return the
        /// id it used.
        /// </summary>
        Stream CreateItemStream(Guid moduleId, ref Guid itemId);

        void CloseItemStream(Guid moduleId, Guid itemId);

        bool IsItemFree(Guid moduleId, Guid itemId);

        bool IsItemRegistred(Guid moduleId, Guid itemId);

        /// <summary>
        /// FactoryWithFieldData passes true for forceUnregister when it removes an item's field
        /// data.
        /// </summary>
        bool RemoveItem(Guid moduleId, Guid itemId, bool forceUnregister = false);

        byte[] GetItemBytes(Guid moduleId, Guid itemId);
        
        bool SaveItemBytes(Guid moduleId, ref Guid itemId, byte[] buffer);

        bool UpdateItemBytes(Guid moduleId, Guid itemId, byte[] buffer);

        string GetUri(Guid moduleId, Guid itemId, bool uriAsFileSystem = false);

        Guid[] GetModuleItems(Guid moduleId);

        void LogObjectMessage(object sender, string text, PersistentStorage.Logging.LogLevel level = PersistentStorage.Logging.LogLevel.Info);
    }
}
