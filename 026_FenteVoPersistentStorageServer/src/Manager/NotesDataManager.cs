/*
 * Stores byte payloads attached to notes as items of its own persistent storage module, while the
 * note's list of AdditionalData records is kept through NotesManager. The constructor registers
 * the module when the storage does not know it yet, so the other methods can assume it exists.
 * Adding writes the note's record before the bytes, and deleting removes the bytes before the
 * record. Updating changes the record first and replaces the bytes only when new ones are given.
 */
using System;
using FenteVo.PersistentStorage.Logging;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Manager
{
    /// <summary>
    /// Class which saves and returns additional data of notes
    /// </summary>
    internal class NotesDataManager
    {
        private const string ManagerExtension = "noteData";
        private readonly IPersistentStorage _storage;
        private readonly NotesManager _notesManager;
        /// <summary>
        /// This is a constant, so every instance uses the same module registration in the storage.
        /// </summary>
        private readonly Guid _moduleId = new Guid("B6C80D46-1F21-41DC-A454-26F4271C0B68");

        /// <summary>
        /// Id of the module that holds the additional data items.
        /// </summary>
        internal Guid ModuleId
        {
            get { return _moduleId; }
        }

        /// <summary>
        /// Base constructor
        /// </summary>
        /// <param name="storage">Impelmetation of IPersistentStorage interface, manager distributes functions as SaveBytes to save bytes on IO</param>
        public NotesDataManager(IPersistentStorage storage, NotesManager notesManager)
        {
            _storage = storage;
            _notesManager = notesManager;
            InitOnStorage();
        }

        /// <summary>
        /// A failed registration is logged and then thrown, so the constructor fails and no manager
        /// exists without its module.
        /// </summary>
        private void InitOnStorage()
        {
            if(!_storage.IsModuleRegistred(_moduleId))
            {
                if(!_storage.RegisterPSModule("notesManager", ManagerExtension, _moduleId))
                {
                    _storage.LogObjectMessage(this, Properties.Resources.CanNotRegisterDataNotesManagerError, LogLevel.Error);
                    throw new Exception(Properties.Resources.CanNotRegisterDataNotesManagerError);
                }
            }
        }

        /// <summary>
        /// Returns false without touching anything when data is null or the note is unknown. If
        /// UpdateNote fails, no bytes are written. If saving the bytes fails afterwards, the note
        /// already lists the record.
        /// </summary>
        public bool AddData(Guid noteId, AdditionalData additionalData ,byte[] data)
        {
            if(data != null)
            {
                CoreObjectType type;
                Note note = _notesManager.GetNote(noteId, out type);

                if(note != null)
                {
                    // create new dataId if input dataId is empty
                    Guid dataGuid = additionalData.Data == Guid.Empty? Guid.NewGuid(): additionalData.Data;

                    // Writing the id back into additionalData makes the record on the note and the
                    // stored item share one key, which GetData and DeleteDataFromNote later look
                    // up.
                    additionalData.Data = dataGuid;
                    note.AddAdditionalDataToList(additionalData);
                    if(_notesManager.UpdateNote(note, true))
                    {
                        return _storage.SaveItemBytes(_moduleId, ref dataGuid, data);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks only the storage, not any note. data stays null when the id is not registered in
        /// this module.
        /// </summary>
        public bool GetData(Guid dataId, out byte[] data)
        {
            data = null;
            if(_storage.IsItemRegistred(_moduleId, dataId))
            {
                data = _storage.GetItemBytes(_moduleId,dataId);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the storage removal fails, the note is left unchanged. The record is dropped from
        /// the note only after its bytes are gone.
        /// </summary>
        public bool DeleteDataFromNote(Guid noteId, Guid dataGuid)
        {
            CoreObjectType type;
            Note note = _notesManager.GetNote(noteId, out type);

            if(note != null)
            {
                if(_storage.IsItemRegistred(_moduleId, dataGuid))
                {
                    if(_storage.RemoveItem(_moduleId, dataGuid,true))
                    {
                        note.RemoveFromAdditionalDataListByDataId(dataGuid);
                        return _notesManager.UpdateNote(note, true);
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Fails with a logged error when the note is unknown or has no matching record. A null
        /// data updates only the record and returns true; otherwise the bytes are replaced under
        /// additionalData.Data.
        /// </summary>
        public bool UpdateData(Guid noteId, AdditionalData additionalData, byte[] data)
        {
            CoreObjectType type;
            Note note = _notesManager.GetNote(noteId, out type);

            if (note != null)
            {
                if(note.UpdateAdditionalData(additionalData))
                {
                    if(_notesManager.UpdateNote(note,true))
                    {
                        if(data == null)
                        {
                            return true;
                        }
                        return _storage.UpdateItemBytes(_moduleId, additionalData.Data, data);
                    }
                }
                else
                {
                    _storage.LogObjectMessage(this,Properties.Resources.NotesDataCanNotBeUpdatedUnknownAdditionalDataInfo,LogLevel.Error);
                }
            }
            else
            {
                _storage.LogObjectMessage(this, Properties.Resources.NotesDataCanNotBeUpdatedUnknownNoteInfo, LogLevel.Error);
            }
            return false;
        }
    }
}
