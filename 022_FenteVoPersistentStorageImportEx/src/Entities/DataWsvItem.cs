/*
 * Imports the WsvItemDto fields that DataExportWsvItem writes: the group id and the
 * synchronization setting, the latter parsed as a WsvSynchronization enum. Names are matched
 * ignoring case, and any other name is ignored.
 */
using System;
using FenteVo.PersistentStorage.PSClient;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.ImportExport.Entities
{
    internal abstract class DataWsvItem : ImportItemDto
    {
        protected DataWsvItem(PsClient client, XmlFileConsts.TransformIds transform)
            : base(client, transform)
        {
        }

        protected override void SetValue(ItemDto inputItem, string name, string value)
        {
            // Throws if the item is not a WsvItemDto.
            var item = (WsvItemDto)inputItem;
            if (name.Equals("WsvGroupId", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetValue(x => { item.WsvGroupId = x; }, value);
            }
            else if (name.Equals("SynchronizeWithWsv", StringComparison.InvariantCultureIgnoreCase))
            {
                Validation.SetEnum<WsvSynchronization>(x => { item.SynchronizeWithWsv = x; }, value);
            }

        }


    }
}
