/*
 * Looks up, reads and edits FwExtras records by handing predicates and DTOs to the inherited
 * GetItems, GetOneItem, GetFieldData, AddItem, DeleteItem and UpdateItem calls. Each public method
 * first turns its LiteEditClient argument into a PsClient with GetPsClientFromLiteEditClient.
 * Records are found by ExtraType, by ExtraType plus KeyName, or by Id. GetItemFwExtras walks the
 * FwExtras child ids stored on an ItemDto and fetches each by Id, returning records and payloads
 * as two lists. Callers reach the single instance through GetInstance.
 */
using System.Collections.Generic;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.PSClient.LiteEdit3
{
    public class FwExtrasHelper : BaseLiteEditHelperClass
    {
        /// <summary>
        /// Overrides the base member, so base-class code treats this helper as handling FwExtras;
        /// GetItemFwExtras also uses it as the key into item.Childs.
        /// </summary>
        protected override CoreObjectType DataType => CoreObjectType.FwExtras;
        private static readonly FwExtrasHelper Instance = new FwExtrasHelper();

        private FwExtrasHelper()
        {
        }

        public static FwExtrasHelper GetInstance()
        {
            return Instance;
        }

        public List<FwExtrasDto> GetFwExtras(LiteEditClient leClient = null)
        {
            // Accepts every record, so the whole FwExtras set is returned.
            bool Predicate(FwExtrasDto x) => true;

            return GetItems<FwExtrasDto>(Predicate,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public List<FwExtrasDto> GetFwExtras(ExtraType typeOfExtraContent, LiteEditClient leClient = null)
        {
            bool Predicate(FwExtrasDto x) => (x.ExtraType == typeOfExtraContent);

            return GetItems<FwExtrasDto>(Predicate,
                            GetPsClientFromLiteEditClient(leClient));
        }

        public FwExtrasDto GetOneFwExtras(ExtraType typeOfExtraContent, string keyName, out byte[] fieldData,
                                          LiteEditClient leClient = null)
        {
            // Both the extra type and the key name must match, and string equality is ordinal, so
            // "Abc" and "abc" are different keys.
            bool Predicate(FwExtrasDto x) => ((x.ExtraType == typeOfExtraContent) && (x.KeyName == keyName));

            return GetOneItem<FwExtrasDto>(Predicate,
                              out fieldData,
                              GetPsClientFromLiteEditClient(leClient));
        }

        public FwExtrasDto GetOneFwExtras(System.Guid id,
                                          out byte[] fieldData,
                                          LiteEditClient leClient = null)
        {
            bool Predicate(FwExtrasDto x) => (x.Id == id);

            return GetOneItem<FwExtrasDto>(Predicate,
                              out fieldData,
                              GetPsClientFromLiteEditClient(leClient));
        }

        /// <summary>
        /// Returns two parallel lists in which extrasFieldData[i] is the payload of extras[i]. A
        /// null item gives null while extrasFieldData is still an empty list, and an item with no
        /// FwExtras children gives an empty list. A null typeOfExtraContent keeps every type.
        /// </summary>
        public List<FwExtrasDto> GetItemFwExtras(ItemDto item, out List<byte[]> extrasFieldData,
                                                 LiteEditClient leClient, ExtraType? typeOfExtraContent = null)
        {
            extrasFieldData = new List<byte[]>();
            if (item == null) return null;

            var extras = new List<FwExtrasDto>();

            if (!item.Childs.ContainsKey(DataType))
                return extras;

            // Each child id costs one GetOneFwExtras lookup; for example, three ids where one
            // record has no payload yield two entries in each list.
            foreach (var extraId in item.Childs[DataType])
            {
                byte[] extraFielData;
                var extraCandidate = GetOneFwExtras(extraId,
                                                    out extraFielData,
                                                    leClient);

                // A record is dropped together with its payload, so the two lists stay the same
                // length and aligned by index.
                if ((extraCandidate == null) || (extraFielData == null)) continue;

                if ((typeOfExtraContent != null) && (extraCandidate.ExtraType != typeOfExtraContent)) continue;

                extras.Add(extraCandidate);
                extrasFieldData.Add(extraFielData);
            }

            return extras;
        }

        public byte[] GetFwExtrasData(FwExtrasDto item,
                                      LiteEditClient leClient = null)
        {
            // A null DTO yields null without a storage call; otherwise the payload is fetched by
            // the DTO's Id.
            return item == null ?
                       null :
                       GetFwExtrasData(item.Id,
                                       leClient);
        }

        public byte[] GetFwExtrasData(System.Guid itemId,
                                      LiteEditClient leClient = null)
        {
            return GetFieldData(itemId,
                                GetPsClientFromLiteEditClient(leClient));
        }

        public bool AddFwExtras(FwExtrasDto item,
                                byte[] fieldData,
                                LiteEditClient leClient = null)
        {
            return AddItem(item,
                           fieldData,
                           GetPsClientFromLiteEditClient(leClient));
        }

        public bool DeleteFwExtras(System.Guid itemId,
                                LiteEditClient leClient = null)
        {
            return DeleteItem(itemId,
                       GetPsClientFromLiteEditClient(leClient));
        }

        public bool UpdateFwExtras(FwExtrasDto item,
                                   byte[] data = null,
                                   LiteEditClient leClient = null)
        {
            return UpdateItem(item,
                              data,
                              GetPsClientFromLiteEditClient(leClient));
        }
    }
}
