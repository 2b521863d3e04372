/*
 * Keeps every note attached to stored items in one in-memory NotesCache, which is loaded from and
 * saved back to the persistent storage as a single binary-serialized blob under the notes module
 * id with item id Guid.Empty. The constructor registers the module if needed, loads the cache, and
 * then creates a NotesDataManager, which handles the binary attachments of notes. Each change is
 * made in the cache first and then the whole blob is rewritten through WriteNotesToStorage, whose
 * boolean becomes the caller's result. Deleting notes first removes their attachment items from
 * storage, and the delete stops when any attachment cannot be removed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Manager
{
    public class NotesManager
    {
        #region Fields

        /// <summary>
        /// Passed to RegisterPSModule in InitOnStorage, together with ManagerExtension, when the
        /// module id is not yet registered.
        /// </summary>
        internal const string ManagerUri = "notesManager";
        private const string ManagerExtension = "note";
        /// <summary>
        /// Fixed id of the notes module; additional data items are stored and removed under the
        /// id of NotesDataManager.
        /// </summary>
        private readonly Guid _moduleId = new Guid("62cb65af-0154-4442-a1a6-807646293033");

        private readonly IPersistentStorage _storage;
        /// <summary>
        /// One formatter instance is used both to load the cache in ReadFromStorage and for every
        /// save in WriteNotesToStorage.
        /// </summary>
        private readonly BinaryFormatter _serializator = new BinaryFormatter();
        /// <summary>
        /// Can be null when the stored bytes deserialize to something other than a NotesCache,
        /// because of the "as" cast; GetNotes and AddNote check for that, the other members do not.
        /// </summary>
        private NotesCache _notes;

        private readonly PsManager _psManager;
        private readonly NotesDataManager _notesDataManager;
        #endregion

        #region Constructors

        public NotesManager(IPersistentStorage storage, PsManager psManager)
        {
            _storage = storage;
            _psManager = psManager;
            // InitOnStorage runs before ReadFromStorage so the module id exists before its blob is
            // read, and NotesDataManager is built last with this instance. Both storage steps can
            // throw, so construction fails when registration fails, the storage is not Ready, or
            // deserialization fails.
            InitOnStorage();
            ReadFromStorage();
            _notesDataManager = new NotesDataManager(storage, this);
        }

        #endregion

        #region Methods

        public bool GetNotes(out List<Note> notesList, CoreObjectType type, Guid notedItemId)
        {
            // With no cache the caller gets false and a null list; otherwise the cache decides
            // both.
            notesList = null;
            if (_notes == null)
                return false;
            return _notes.GetNotes(out notesList, type, notedItemId);
        }

        public Note GetNote(Guid noteId, out CoreObjectType type)
        {
            return _notes.GetNote(noteId, out type);            
        }

        public bool Exist(Guid noteId)
        {
            return _notes.Exist(noteId);
        }

        public bool AddNote(Note note, CoreObjectType type, Guid notedItemId)
        {
            if (_notes != null)
            {
                // The note is only added when the selection for this type finds exactly one item
                // whose Id equals notedItemId; zero or several matches return false and leave the
                // cache unchanged.
                var list = _psManager.Select(type, ByItemId(notedItemId));
                if (list != null && list.Count == 1)
                {
                    // Both timestamps get the same DateTime.Now value, so a new note has equal
                    // created and modified times.
                    var now = DateTime.Now;
                    note.CreateDateTime = now;
                    note.ModifiedDateTime = now;

                    // A caller may pass Guid.Empty to get a fresh id; any other Id is kept as
                    // given.
                    if (note.Id.CompareTo(Guid.Empty) == 0)
                    {
                        note.Id = Guid.NewGuid();                        
                    }
                    _notes.AddNote(note, type, notedItemId);
                    return WriteNotesToStorage();
                }
            }
            return false;
        }

        public bool DeleteNote(Guid noteId)
        {
            var note = _notes.GetNote(noteId);
            if (note != null)
            {
                var tmpDataList = note.AdditionalDataList;
                // If some attachments stay in storage, the note is saved with only those leftover
                // entries and false is returned, leaving the note in the cache. Example: three
                // attachments with one failed removal leave a one-entry list.
                if (!DeleteAddtionalDataFromNotes(ref tmpDataList))
                {
                    note.AdditionalDataList = tmpDataList;
                    UpdateNote(note, true);
                    return false;
                }

                if (_notes.DeleteNote(noteId))
                {
                    return WriteNotesToStorage();
                }
            }
            return false;
        }

        public bool DeleteNotes(CoreObjectType type, Guid notedItemId)
        {
            List<Note> listNote;
            if (_notes.GetNotes(out listNote, type, notedItemId))
            {
                // The first note with a failed attachment removal is saved with its leftover list
                // and the method returns false, so that note and any later ones stay in the cache.
                foreach (var note in listNote)
                {
                    var tmpDataList = note.AdditionalDataList;
                    if (!DeleteAddtionalDataFromNotes(ref tmpDataList))
                    {
                        note.AdditionalDataList = tmpDataList;
                        UpdateNote(note, true);
                        return false;
                    }
                }
            }

            
            // Also reached when no notes were found for the item; the result then depends on the
            // cache's own DeleteNotes.
            if (_notes.DeleteNotes(type, notedItemId))
            {
                return WriteNotesToStorage();
            }
            return false;
        }

        public bool UpdateNote(Note n)
        {
            // Plain updates keep the stored attachment list, so callers cannot change attachments
            // through this overload.
            return UpdateNote(n, false);
        }

        public bool UpdateData(Guid noteId, AdditionalData additionalData, Byte[] data)
        {
            // This and the next three methods pass straight through to NotesDataManager.
            return _notesDataManager.UpdateData(noteId, additionalData, data);
        }

        public bool DeleteDataFromNote(Guid noteId, Guid dataGuid)
        {
            return _notesDataManager.DeleteDataFromNote(noteId, dataGuid);
        }

        public bool AddDataToNote(Guid noteId, AdditionalData additionalData, Byte[] data)
        {
            return _notesDataManager.AddData(noteId, additionalData, data);
        }

        public bool GetNotesRawData(Guid dataId, out byte[] data)
        {
            return _notesDataManager.GetData(dataId, out data);
        }

        public List<NotesSearchResult> TextSearch(string searchedText, List<Guid> suspectNotes, List<CoreObjectType> typesForSearching, NotesSearchedGoals searchingGoals)
        {
            return _notes.TextSearch(searchedText, searchingGoals, typesForSearching, suspectNotes);
        }
        #endregion
        #region Private methods

        public bool UpdateNote(Note note, bool updateAdditionalDataList)
        {
            var oldNote = _notes.GetNote(note.Id);
            // When updateAdditionalDataList is false, the incoming list is replaced by the stored
            // one before merging, so only the other fields change.
            if (!updateAdditionalDataList && oldNote != null)
            {
                note.AdditionalDataList = oldNote.AdditionalDataList;
            }
            if (oldNote != null)
            {
                // The stored object absorbs the new values through UpdateMe and is then handed
                // back to the cache; an unknown id returns false and nothing is written.
                oldNote.UpdateMe(note);
                if (_notes.UpdateNote(oldNote))
                {
                    return WriteNotesToStorage();
                }
            }
            return false;
        }

        private bool DeleteAddtionalDataFromNotes(ref List<AdditionalData> addtionalDataList)
        {
            var listNotDeleted = new List<AdditionalData>();
            // A null or empty list leaves listNotDeleted empty, so the method returns true.
            if (addtionalDataList != null && addtionalDataList.Count > 0)
            {
                foreach (var additionalData in addtionalDataList)
                {
                    // Items not registered under the attachment module count as already gone; only
                    // a failed RemoveItem of a registered item is logged at Info level and kept.
                    if (_storage.IsItemRegistred(_notesDataManager.ModuleId, additionalData.Data) && !_storage.RemoveItem(_notesDataManager.ModuleId, additionalData.Data, true))
                    {
                        _storage.LogObjectMessage(this,
                                                  string.Format(Properties.Resources.CanNotRemoveAdditionalDataError, additionalData.Data),
                                                  FenteVo.PersistentStorage.Logging.LogLevel.Info);
                        listNotDeleted.Add(additionalData);
                    }
                }
            }

            if (listNotDeleted.Count > 0)
            {
                // Through ref, the caller's variable now holds only the entries that could not be
                // removed.
                addtionalDataList = listNotDeleted;
                return false; //nelits se smazalo nejaka prislusenstvi
            }

            return true;

        }

        private static Func<ItemDto, bool> ByItemId(Guid itemId)
        {
            // Exact Guid match on Id, used as the filter for psManager.Select in AddNote.
            return items => items.Id.CompareTo(itemId) == 0;
        }

        #region Storage functions
        private void InitOnStorage()
        {
            // Registration is skipped when the id is already known; a failed registration is
            // logged and thrown, which aborts the constructor.
            if (!_storage.IsModuleRegistred(_moduleId) && !_storage.RegisterPSModule(ManagerUri, ManagerExtension, _moduleId))
            {
                _storage.LogObjectMessage(this,Properties.Resources.CanNotRegisterNotesManagerError, FenteVo.PersistentStorage.Logging.LogLevel.Error);
                throw new Exception(Properties.Resources.CanNotRegisterNotesManagerError);
            }
        }

        private void ReadFromStorage()
        {
                if (_storage != null && _storage.Status == PSConstants.PSStatusType.Ready)
                {
                    var fce = _storage.GetItemBytes(_moduleId, Guid.Empty);
                    // Missing or zero-length bytes mean nothing was saved yet, so an empty cache
                    // is started instead of deserializing.
                    if (fce != null && fce.Length > 0)
                    {
                        try
                        {
                            using (var stream = new MemoryStream(fce))
                            {
                                _notes = _serializator.Deserialize(stream) as NotesCache;
                            }
                        }
                        catch (Exception ex)
                        {
                            _storage.LogObjectMessage(this, string.Format(Properties.Resources.CanNotDeserialializedNotesError, ex), FenteVo.PersistentStorage.Logging.LogLevel.Error);
                            // The error is logged and rethrown, so a blob that cannot be read
                            // stops construction.
                            throw;
                        }
                    }
                    else
                    {
                        _notes = new NotesCache();
                    }
                }
                else
                {
                    throw new Exception();
                }
        }

        private bool WriteNotesToStorage()
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    // The whole cache is serialized on each save, so write cost grows with the
                    // total number of notes.
                    _serializator.Serialize(stream, _notes);
                    return _storage.UpdateItemBytes(_moduleId, Guid.Empty, stream.ToArray());
                }
            }
            catch (Exception ex)
            {
                // Serialization or storage exceptions are logged and reported as false rather than
                // thrown.
                _storage.LogObjectMessage(this, string.Format(Properties.Resources.CanNotWriteNotesToStorageError, ex), FenteVo.PersistentStorage.Logging.LogLevel.Error);
                return false;
            }
        }

        #endregion Storage functions

        #endregion Private methods
    }
}
