using System;
using System.ServiceModel;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Service callback contract - from server to client call<para />
    /// definition of callback contract = in client these methods are to be implemented<para />
    /// because client needs to be notified 
    /// </summary>
    public interface IPsWcfCallback
    {
        /// <summary>
        /// Generic callback general change for item
        /// </summary>
        /// <param name="callbackType"> type of callback </param>
        /// <param name="type"></param>
        /// <param name="itemId"></param>
        /// <param name="links"></param>
        [OperationContract(IsOneWay = true)]
        void OnGeneralCallback(WcfConst.CallbackTypes callbackType, CoreObjectType type, Guid itemId,
            SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> links = null);


        /// <summary>
        /// Generic callback general bulk change
        /// </summary>
        /// <param name="callbackType">Type of bulk callback (for now intended for deletion)</param>
        /// <param name="items"></param>
        [OperationContract(IsOneWay = true)]
        void OnGeneralBulkCallback(WcfConst.CallbackTypes callbackType, SerializableDictionary<CoreObjectType, System.Collections.Generic.List<Guid>> items);

        /// <summary>
        /// Generic callback move in links
        /// </summary>
        /// <param name="type"> moved item type </param>
        /// <param name="itemId"> moved item id </param>
        /// <param name="fromType"> from type </param>
        /// <param name="fromItemId"> from object id </param>
        /// <param name="toType"> to type </param>
        /// <param name="toItemId"> to object id </param>
        [OperationContract(IsOneWay = true)]
        void OnLinkMoved(CoreObjectType type, Guid itemId, 
                                CoreObjectType fromType, Guid fromItemId, 
                                CoreObjectType toType, Guid toItemId);

        /// <summary>
        /// Generic callback addition setting
        /// </summary>
        /// <param name="itemId"> id of item to be set </param>
        /// <param name="productGuid"> product guid </param>
        [OperationContract(IsOneWay = true)]
        void OnAddSetting(string itemId, Guid productGuid);

        /// <summary>
        /// Generic callback general change in notes
        /// </summary>
        /// <param name="callbackNoteType"></param>
        /// <param name="noteId"></param>
        /// <param name="dataId"> used for callback </param>
        [OperationContract(IsOneWay = true)]
        void OnGeneralNoteCallback(WcfConst.CallbackNoteTypes callbackNoteType, Guid noteId = default(Guid), Guid dataId = default(Guid));

        /// <summary>
        /// Generic callback general change at note
        /// </summary>
        /// <param name="callbackNoteType"></param>
        /// <param name="type"></param>
        /// <param name="itemId"></param>
        [OperationContract(IsOneWay = true)]
        void OnGeneralNoteItemCallback(WcfConst.CallbackNoteTypes callbackNoteType, CoreObjectType type, Guid itemId);
    }
}
