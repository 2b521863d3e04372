/*
 * Wraps the inherited persistent storage operations for ECU list records behind one shared
 * instance. Each query builds a predicate over EcuListDto and passes it, with the client derived
 * from the optional LiteEditClient, to the inherited GetItems or GetOneItem. Data, add, delete and
 * update calls forward straight to the matching inherited members. GetEcuList is also what
 * EcuFileHelper.GetEcuFiles calls to find the parent list whose Id it filters ECU files by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class EcuListHelper : BaseLiteEditHelperClass
    {
        /// <summary>
        /// The one shared instance is created when the class is first used, and the private
        /// constructor below stops other code from making more.
        /// </summary>
        private static readonly EcuListHelper Instance = new EcuListHelper();

        private EcuListHelper()
        { }

        protected override CoreObjectType DataType => CoreObjectType.EcuList;

        public static EcuListHelper GetInstance()
        {
            return Instance;  // "return" a reference to our instance.
        }

        /// <summary>
        /// Gets the list of all the available ECU lists
        /// </summary>
        /// <returns></returns>
        public List<EcuListDto> GetEcuLists(LiteEditClient leClient = null)
        {
            // This predicate accepts every record, so all ECU lists the store returns are kept.
            Func<EcuListDto, bool> del =
                x => true;

            List<EcuListDto> esList = GetItems(del, GetPsClientFromLiteEditClient(leClient));

            // A null result from GetItems is passed back as null rather than as an empty list, so
            // callers must check for null.
            if (esList == null)
                return null;

            // Sorts by EcuListName with the default string comparison, and lists with equal names
            // keep the order the store gave them.
            return esList.OrderBy(ecu => ecu.EcuListName).ToList();
        }

        /// <summary>
        /// Picks the single ECU list whose numeric EcuListType equals the argument.
        /// </summary>
        public EcuListDto GetEcuList(int ecuListType, LiteEditClient leClient = null)
        {
            Func<EcuListDto, bool> del =
                x => x.EcuListType == ecuListType;

            return GetOneItem(del, GetPsClientFromLiteEditClient(leClient));
        }

        public byte[] GetEcuListData(EcuListDto item, LiteEditClient leClient = null)
        {
            // A null item gives null without contacting the store.
            if (item == null)
                return null;

            return GetEcuListData(item.Id, leClient);
        }

        public byte[] GetEcuListData(Guid itemId, LiteEditClient leClient = null)
        {
            return GetFieldData(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddEcuList(EcuListDto item, byte[] fieldData, LiteEditClient leClient = null)
        {
            return AddItem(item, fieldData, GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteEcuList(Guid itemId, LiteEditClient leClient = null)
        {
            return DeleteItem(itemId, GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateEcuList(EcuListDto item, byte[] data = null, LiteEditClient leClient = null)
        {
            return UpdateItem(item, data, GetPsClientFromLiteEditClient(leClient));
        }
    }
}
