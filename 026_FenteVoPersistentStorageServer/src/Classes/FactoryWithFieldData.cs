using System;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;

namespace FenteVo.PersistentStorage.Server.Classes
{
    public class FactoryWithFieldData<T> : AFactoryStd<T> where T : ItemDto
    {
        public FactoryWithFieldData(IPersistentStorage persistentStorage, Guid module, CoreObjectType type)
            : base(persistentStorage, module, type)
        {
        }

        /// <summary>
        /// Deletes the item first; its binary data is removed only if that succeeds, and a missing
        /// binary entry still counts as success.
        /// </summary>
        public override bool Delete(Guid itemId)
        {
            return base.Delete(itemId)
                && ((!Storage.IsItemRegistred(ModuleId, itemId)) || Storage.RemoveItem(ModuleId, itemId, true));
        }

        public override bool GetFieldDataByGuid(out byte[] fieldData, Guid itemId)
        {
            // Null from storage means no binary data exists for the item; it is reported as false.
            fieldData = Storage.GetItemBytes(ModuleId, itemId);
            if (fieldData == null)
            {
                return false;
            }
            return true;
        }
    }
}
