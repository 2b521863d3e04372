using System;
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// The events of WcfEventClient (the server's callbacks) and of PsClient.
    /// </summary>
    public static class WcfEvents
    {
        public delegate void DataAddedEventHandler(CoreObjectType type, Guid itemId);
        public delegate void DataUpdatedEventHandler(CoreObjectType type, Guid itemId);
        public delegate void DataDeletedEventHandler(CoreObjectType type, Guid itemId);
        /// <summary>
        /// Ids of the added items, grouped by type.
        /// </summary>
        public delegate void DataBulkAddedEventHandler(SerializableDictionary<CoreObjectType, List<Guid>> items);

        public delegate void LinksAddedEventHandler(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links);
        public delegate void LinksDeletedEventHandler(CoreObjectType type, Guid itemId, SerializableDictionary<CoreObjectType, List<Guid>> links);
        /// <summary>
        /// Carries both the type and the id of each end of the move.
        /// </summary>
        public delegate void LinkMovedEventHandler(CoreObjectType type, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType, Guid toItemId);

        public delegate void NoteAddEventHandler(CoreObjectType type, Guid itemId);
        /// <summary>
        /// Adding a note names the noted item, while delete and update name only the note.
        /// </summary>
        public delegate void NoteDelEventHandler(Guid noteId);
        public delegate void NoteUpdateEventHandler(Guid noteId);
        public delegate void DelAllNotesEventHandler(CoreObjectType type, Guid itemId);

        public delegate void NotesDataAddEventHandler(Guid noteId);
        /// <summary>
        /// Data entries are named by both the note id and the data id.
        /// </summary>
        public delegate void NotesDataDelEventHandler(Guid noteId, Guid dataId);
        public delegate void NotesDataUpdEventHandler(Guid noteId, Guid dataId);

        public delegate void StoreSettingsEventHandler(string itemId, Guid productGuid);

        /// <summary>
        /// Raised by PsClient itself when a call finds no server, not by a server callback.
        /// </summary>
        public delegate void ServerNotResponding();
    }
}
