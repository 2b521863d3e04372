/*
 * Receives persistent-storage server callbacks over WCF and re-raises each one as a .NET event for
 * data, links, notes and settings. Each callback method maps its callback type to one event, and
 * the null-conditional invoke makes a callback with no subscribers a no-op. Callback types that
 * are not handled in a switch raise nothing. Note callbacks from both entry points go through one
 * distributor, which picks which ids each event receives.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// Multiple lets WCF dispatch callbacks on several threads at once, so event handlers can run
    /// concurrently.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class WcfEventClient : IPsWcfCallback
    {
        #region Events

        public event WcfEvents.DataUpdatedEventHandler DataUpdated;
        public event WcfEvents.DataAddedEventHandler DataAdded;
        public event WcfEvents.DataBulkAddedEventHandler DataBulkAdded;
        public event WcfEvents.DataDeletedEventHandler DataDeleted;

        public event WcfEvents.LinksAddedEventHandler LinksAdded;
        public event WcfEvents.LinksDeletedEventHandler LinksDeleted;

        public event WcfEvents.LinkMovedEventHandler LinkMoved;

        //Note
        public event WcfEvents.NoteDelEventHandler NoteDeleted;
        public event WcfEvents.NoteAddEventHandler NoteAdded;
        public event WcfEvents.NoteUpdateEventHandler NoteUpdated;
        public event WcfEvents.DelAllNotesEventHandler AllNotesDeleted;

        public event WcfEvents.NotesDataUpdEventHandler NotesDataUpdated;
        public event WcfEvents.NotesDataDelEventHandler NotesDataDeleted;
        public event WcfEvents.NotesDataAddEventHandler NotesDataAdded;

        //Settings
        public event WcfEvents.StoreSettingsEventHandler StoreSettings;

        #endregion

        #region Callbacks

        /// <summary>
        /// Links are passed on only for LinksAdd and LinksDel; the add, delete and update data
        /// events receive just the type and id.
        /// </summary>
        public void OnGeneralCallback(WcfConst.CallbackTypes callbackType, CoreObjectType type, Guid itemId,
            SerializableDictionary<CoreObjectType, List<Guid>> links = null)
        {
            switch (callbackType)
            {
                case WcfConst.CallbackTypes.DataAdd:
                    DataAdded?.Invoke(type, itemId);
                    break;
                case WcfConst.CallbackTypes.DataDel:
                    DataDeleted?.Invoke(type, itemId);
                    break;
                case WcfConst.CallbackTypes.DataUpd:
                    DataUpdated?.Invoke(type, itemId);
                    break;
                case WcfConst.CallbackTypes.LinksAdd:
                    LinksAdded?.Invoke(type, itemId, links);
                    break;
                case WcfConst.CallbackTypes.LinksDel:
                    LinksDeleted?.Invoke(type, itemId, links);
                    break;
            }
        }

        /// <summary>
        /// Only DataAdd raises an event (DataBulkAdded); any other bulk callback type is dropped.
        /// </summary>
        public void OnGeneralBulkCallback(WcfConst.CallbackTypes callbackType,
            SerializableDictionary<CoreObjectType, List<Guid>> items)
        {
            if (callbackType == WcfConst.CallbackTypes.DataAdd)
            {
                DataBulkAdded?.Invoke(items);
            }
        }


        public void OnLinkMoved(CoreObjectType type, Guid itemId, CoreObjectType fromType, Guid fromItemId,
            CoreObjectType toType, Guid toItemId)
        {
            LinkMoved?.Invoke(type, itemId, fromType, fromItemId, toType, toItemId);
        }

        /// <summary>
        /// Passes the setting key and product guid to StoreSettings unchanged.
        /// </summary>
        public void OnAddSetting(string itemId, Guid productGuid)
        {
            StoreSettings?.Invoke(itemId, productGuid);
        }

        /// <summary>
        /// For note-level callbacks the type is always Note and itemId is Guid.Empty. So if NoteAdd
        /// or NotesAllDel arrives here, its handlers receive (Note, Guid.Empty).
        /// </summary>
        public void OnGeneralNoteCallback(WcfConst.CallbackNoteTypes callbackNoteType, Guid noteId = default,
            Guid dataId = default)
        {
            GeneralNoteCallbackDistributor(callbackNoteType, CoreObjectType.Note, default, noteId, dataId);
        }

        /// <summary>
        /// For item-level callbacks noteId and dataId are Guid.Empty. So NoteDel, NoteUpdate or
        /// note-data types arriving here pass empty guids.
        /// </summary>
        public void OnGeneralNoteItemCallback(WcfConst.CallbackNoteTypes callbackNoteType, CoreObjectType type, Guid itemId)
        {
            GeneralNoteCallbackDistributor(callbackNoteType, type, itemId, default, default);
        }

        /// <summary>
        /// Each note type chooses which ids reach the handler. NoteAdd and NotesAllDel get type and
        /// itemId. NoteDel, NoteUpdate and NoteDataAdd get noteId. NoteDataDel and NoteDataUpdate
        /// get noteId and dataId. The method is public and can also be called directly.
        /// </summary>
        public void GeneralNoteCallbackDistributor(WcfConst.CallbackNoteTypes callbackNoteType,
            CoreObjectType type = CoreObjectType.Note, Guid itemId = default, Guid noteId = default,
            Guid dataId = default)
        {
            switch (callbackNoteType)
            {
                case WcfConst.CallbackNoteTypes.NoteAdd:
                    NoteAdded?.Invoke(type, itemId);
                    break;
                case WcfConst.CallbackNoteTypes.NoteDel:
                    NoteDeleted?.Invoke(noteId);
                    break;
                case WcfConst.CallbackNoteTypes.NotesAllDel:
                    AllNotesDeleted?.Invoke(type, itemId);
                    break;
                case WcfConst.CallbackNoteTypes.NoteUpdate:
                    NoteUpdated?.Invoke(noteId);
                    break;
                case WcfConst.CallbackNoteTypes.NoteDataAdd:
                    NotesDataAdded?.Invoke(noteId);
                    break;
                case WcfConst.CallbackNoteTypes.NoteDataDel:
                    NotesDataDeleted?.Invoke(noteId, dataId);
                    break;
                case WcfConst.CallbackNoteTypes.NoteDataUpdate:
                    NotesDataUpdated?.Invoke(noteId, dataId);
                    break;
            }
        }

        #endregion
    }
}
