/*
 * Rebuilds an ECU list record from imported XML and decides how it relates to lists already
 * stored. CreateDefaultItem gives the empty EcuListDto that SetValue fills field by field.
 * CheckItemType confirms the DTO type. GetPredicateForExisted finds a stored list that counts as
 * the same one. ItemIsNewer then decides whether the imported copy is newer than that stored list.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal class ImportEcuList : ImportItemDto
    {
        public ImportEcuList(PsClient client, XmlFileConsts.TransformIds transform) : base(client, transform)
        {
        }


        /// <summary>
        /// Create empty default item to filled by values from xml file.
        /// </summary>
        /// <returns>Returns empty default object.</returns>
        protected override ItemDto CreateDefaultItem()
        {
            return new EcuListDto();
        }

        internal override CoreObjectType GetItemType()
        {
            return CoreObjectType.EcuList;
        }

        protected override bool CheckItemType(ItemDto item)
        {
            return item is EcuListDto;
        }

        /// <summary>
        /// A stored list counts as the same one if it has the same EcuListType. The name and dates
        /// play no part, so two lists of one type always match each other. The predicate is
        /// returned as an object wrapping a Func&lt;EcuListDto, bool&gt;.
        /// </summary>
        protected override object GetPredicateForExisted(ItemDto item)
        {
            var importedItem = item as EcuListDto;
            return new Func<EcuListDto, bool>(t => t.EcuListType == importedItem.EcuListType);
        }

        protected override bool ItemIsNewer(ItemDto newItem, ItemDto existedItem)
        {
            var importedItem = newItem as EcuListDto;
            var existingEcuList = existedItem as EcuListDto;

            // The comparison is strict: an imported list whose DtoFdDataVersion equals the stored
            // one is not newer.
            return importedItem.DtoFdDataVersion > existingEcuList.DtoFdDataVersion;
        }

        /// <summary>
        /// Names are matched case-insensitively, and each match returns at once. Names not listed
        /// here are ignored, because this method has no fall-through to a base SetValue.
        /// </summary>
        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            var item = (EcuListDto)inputItem;
            if (name.Equals("EcuListName", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.EcuListName = x, value);
                return;
            }
            if (name.Equals("EcuListType", System.StringComparison.InvariantCultureIgnoreCase))
            {
                // EcuListType accepts the full int range, from int.MinValue to int.MaxValue.
                Validation.SetValue(x => item.EcuListType = x, value, int.MaxValue, int.MinValue);
                return;
            }
            if (name.Equals("FdDateCreated", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateCreated = x, value);
                return;
            }
            if (name.Equals("FdDateModified", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.FdDateModified = x, value);
                return;
            }
            if (name.Equals("DtoFdDataVersion", System.StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => item.DtoFdDataVersion = x, value);
                return;
            }
        }
    }
}
