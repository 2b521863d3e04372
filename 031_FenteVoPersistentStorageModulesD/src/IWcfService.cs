using System;
using System.Collections.Generic;
using System.ServiceModel;
using FenteVo.PersistentStorageModules.Dto.Logging;

namespace FenteVo.PersistentStorageModules.Dto
{

    /// <summary>
    /// Service contract definition<para />
    /// it has to be signed to client has possibility to call service methods <para />
    /// definition of service contract - these methods are to be implemented<para />
    /// service is the part which is responsible for data storage<para />
    /// </summary>
    [ServiceContract(Name = "PersistentStorage")]
    public interface IWcfService : ILoggingService
    {
        /// <summary>
        /// Registers the client id so that it can receive callbacks.
        /// </summary>
        [OperationContract]
        bool SubscribeClient(Guid id);

        /// <summary>
        /// Ping client callback member<para />
        /// that must be occasionaly executed for proper comunication chanel testing
        /// </summary>
        /// <returns> true when communication channel is alive </returns>
        [OperationContract]
        bool Ping();

        /// <summary>
        /// retrieves version of PS run on server
        /// </summary>
        /// <returns> version of PS </returns>
        [OperationContract]
        System.Version GetPsVersion();

        /// <summary>
        /// The result is returned through the out parameter, which holds a WcfConst.StartStateOfPs
        /// value.
        /// </summary>
        [OperationContract]
        bool StartingStateOfPs(out int startStateOfPs);

        /// <summary>
        /// Generic add method assuming the parent <para />
        /// parent is guaranteered, because it is inserted previously, and therefore it has valid parentId <para />
        /// or the parent is root node, so also has valid parentId
        /// </summary>
        /// <param name="type"></param>
        /// <param name="item"> archive item to add </param>
        /// <param name="parents"></param>
        /// <param name="fieldData"></param>
        /// <returns></returns>
        [OperationContract]
        bool Add(CoreObjectType type, byte[] item, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> parents = null, byte[] fieldData = null);

        /// <summary>
        /// For updated items
        /// </summary>
        /// <param name="type"></param>
        /// <param name="item"></param>
        /// <param name="fieldData"></param>
        /// <param name="ignoreLinks"></param>
        /// <returns></returns>
        [OperationContract]
        bool Update(CoreObjectType type, byte[] item, byte[] fieldData = null, bool ignoreLinks = false);

        /// <summary>
        /// Generic delete
        /// </summary>
        /// <param name="type"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [OperationContract]
        bool Del(CoreObjectType type, Guid itemId);

        /// <summary>
        /// Retrieves field data of an item
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fieldData"></param>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [OperationContract]
        bool GetFieldDataByGuid(CoreObjectType type, out byte[] fieldData, System.Guid itemId);

        /// <summary>
        /// Selecting all items with optional options
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"> used for childs (needs FillDataItem), default all </param>
        /// <param name="version"> used for filling handling for older versions </param>
        /// <returns> list of items </returns>
        [OperationContract]
        byte[] SelectAll(CoreObjectType type, Guid id = default(Guid), System.Version version = null);

        /// <summary>
        /// Returns one serialized item. The version argument works the same way as in SelectAll.
        /// </summary>
        [OperationContract]
        byte[] GetSingle(CoreObjectType type, Guid id, System.Version version = null);

        /// <summary>
        /// Check if an item exists
        /// </summary>
        /// <param name="type"></param>
        /// <param name="id"> the id </param>
        /// <param name="exists"></param>
        /// <returns> info wether the item with this id exists </returns>
        [OperationContract]
        bool Exists(CoreObjectType type, Guid id, out bool exists);

        /// <summary>
        /// Special for copy handling
        /// </summary>
        /// <param name="type"></param>
        /// <param name="itemId"></param>
        /// <param name="copiedItemId"></param>
        /// <param name="parents"></param>
        /// <returns></returns>
        [OperationContract]
        bool Copy(CoreObjectType type, Guid itemId, out Guid copiedItemId, Dictionary<CoreObjectType, System.Collections.Generic.List<Guid>> parents = null);

        /// <summary>
        /// The field data is handed over through a file path rather than as bytes.
        /// </summary>
        [OperationContract]
        bool GetFieldDataAsFile(CoreObjectType type, Guid itemId, out string filePath);

        /// <summary>
        /// Stores field data that is read from filePath rather than sent in the message.
        /// </summary>
        [OperationContract]
        bool SaveFieldDataAsFile(CoreObjectType type, byte[] item,
                                        Dictionary<CoreObjectType, System.Collections.Generic.List<Guid>> parents = null,
                                        string filePath = null, bool ignoreLinks = false);

        /// <summary>
        /// Works as Update (previously), at least removed calling DeleteAllParents and then AddParents
        /// then refresh link data handler about new tree node relation
        /// </summary>
        /// <param name="itemType"> type of child object </param>
        /// <param name="itemId"> item id </param>
        /// <param name="parents"> parents dictionary </param>
        /// <returns></returns>
        [OperationContract]
        bool AddParents(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> parents);

        /// <summary>
        /// Works as Update (previously), at least removed calling DeleteAllChild and then AddChild<para />
        /// then refresh link data handler about new tree node relation
        /// </summary>
        /// <param name="itemType"> type of parent object </param>
        /// <param name="itemId"> item id </param>
        /// <param name="childs"> childs dictionary </param>
        /// <returns></returns>
        [OperationContract]
        bool AddChilds(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> childs);

        /*! \brief Fully deliting item parents and reloading stored link data
         *
         *  Deletes all parents
         *  \param [CoreObjectType] itemType type of child object
         *  \param [Guid] itemId item id
         *  \return [bool] result
         */
        [OperationContract]
        bool DelParents(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> parents);

        /// <summary>
        /// Fully deliting item childs and reloading stored link data
        /// </summary>
        /// <returns></returns>
        [OperationContract]
        bool DelChilds(CoreObjectType itemType, Guid itemId, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> childs);

        /// <summary>
        /// Moves an item link from one parent to another
        /// </summary>
        /// <param name="itemType"></param>
        /// <param name="itemId"></param>
        /// <param name="fromType"></param>
        /// <param name="fromItemId"></param>
        /// <param name="toType"></param>
        /// <param name="toItemId"></param>
        /// <returns></returns>
        [OperationContract]
        bool MoveLink(CoreObjectType itemType, Guid itemId, CoreObjectType fromType, Guid fromItemId, CoreObjectType toType, Guid toItemId);

        /// <summary>
        /// Settings are keyed by the pair of itemId and productGuid. If productGuid is left out, it
        /// is Guid.Empty.
        /// </summary>
        [OperationContract]
        bool SaveSettings(byte[] item, string itemId, bool isClientObject, System.Guid productGuid = default(Guid));

        /// <summary>
        /// The bool result reports whether the call succeeded. The value is returned through the
        /// out parameter.
        /// </summary>
        [OperationContract]
        bool GetStringSettings(out string item, string itemId, Guid productGuid = default(Guid));

        /// <summary>
        /// Returns the same kind of setting as a byte array.
        /// </summary>
        [OperationContract]
        bool GetByteArraySettings(out byte[] item, string itemId, Guid productGuid = default(Guid));

        /// <summary>
        /// The result of the lookup is returned through the out parameter, separate from whether
        /// the call succeeded.
        /// </summary>
        [OperationContract]
        bool ExistsSettings(out bool exists, string itemId, Guid productGuid = default(Guid));

        /// <summary>
        /// Lists the setting ids for one productGuid.
        /// </summary>
        [OperationContract]
        bool GetSettingsItemIds(out List<string> itemIdList, Guid productGuid = default(Guid));

        /// <summary>
        /// Returns the serialized notes attached to one item.
        /// </summary>
        [OperationContract]
        bool GetNotes(out byte[] notesList, CoreObjectType type, Guid notedItemId);

        /// <summary>
        /// Attaches a serialized note to the given item.
        /// </summary>
        [OperationContract]
        bool AddNote(byte[] note, CoreObjectType type, Guid notedItemId);

        /// <summary>
        /// Deletes one note by its id.
        /// </summary>
        [OperationContract]
        bool DeleteNote(Guid noteId);

        /// <summary>
        /// Deletes every note of the given item.
        /// </summary>
        [OperationContract]
        bool DeleteNotes(CoreObjectType type, Guid notedItemId);

        /// <summary>
        /// Takes a Note object rather than bytes, unlike AddNote.
        /// </summary>
        [OperationContract]
        bool UpdateNote(Note note);

        /// <summary>
        /// Replaces the data attached to a note.
        /// </summary>
        [OperationContract]
        bool UpdateNoteData(Guid noteId, AdditionalData additionalData, byte[] data);

        /// <summary>
        /// Removes one attached data entry from a note.
        /// </summary>
        [OperationContract]
        bool DeleteDataFromNote(Guid noteId, Guid dataGuid);

        /// <summary>
        /// Attaches serialized metadata together with its raw data.
        /// </summary>
        [OperationContract]
        bool AddDataToNote(Guid noteId, byte[] additionalData, byte[] data);

        /// <summary>
        /// Reads raw attached data by its data id.
        /// </summary>
        [OperationContract]
        bool GetNotesRawData(Guid dataId, out byte[] data);

        /// <summary>
        /// searchingGoals can combine flags. The matches are returned through result.
        /// </summary>
        [OperationContract]
        bool NotesSearchText(string searchedText, List<CoreObjectType> typesForSearching, NotesSearchedGoals searchingGoals, List<Guid> suspectNotes, out List<NotesSearchResult> result);

    }

}
