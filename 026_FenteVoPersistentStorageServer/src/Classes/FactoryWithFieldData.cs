/*
 * Keeps each item's raw field data as a storage item of the factory's module, under the same id as
 * the item. Add and Update run the base operation without the bytes, then save them only when
 * bytes are given and the base call succeeded. SaveFieldData updates the bytes of an already
 * registered storage item and saves new bytes otherwise. Delete removes the storage item after the
 * base delete. Field data can also be written to a temporary file or read from a file, which then
 * routes to Update or Add.
 */
using System;
using System.Collections.Generic;
using System.IO;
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

        public override bool Delete(Guid itemId)
        {
            // The bytes are removed only after the base delete succeeds; an item with no
            // registered bytes still counts as deleted.
            return base.Delete(itemId)
                && ((!Storage.IsItemRegistred(ModuleId, itemId)) || Storage.RemoveItem(ModuleId, itemId, true));
        }

        /// <summary>
        /// Adds the item; its field data is kept as the storage item of the same id.
        /// </summary>
        public override bool Add(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, byte[] fieldData = null)
        {
            // The base add gets no field data; a null array skips the save, and the save runs only
            // after the base add succeeds.
            return base.Add(item, parents) && (fieldData == null || SaveFieldData(((T)item).Id, fieldData));
        }

        public override bool Update(object item, byte[] fieldData = null)
        {
            return base.Update(item) && (fieldData == null || SaveFieldData(((T)item).Id, fieldData));
        }

        public override bool GetFieldDataAsFile(Guid itemId, out string filePath)
        {
            filePath = null;
            byte[] fieldData;
            if (!GetFieldDataByGuid(out fieldData, itemId))
            {
                return false;
            }
            var directory = Path.Combine(Cooperation.Paths.GetFenteVoPcSuiteDocumentsDir(), "Temp");
            Directory.CreateDirectory(directory);
            // Each call writes a new randomly named file under the Temp folder; this method does
            // not remove it.
            filePath = Path.Combine(directory, Path.GetRandomFileName());
            File.WriteAllBytes(filePath, fieldData);
            return true;
        }

        public override bool SaveFieldDataAsFile(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, string filePath = null)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return base.SaveFieldDataAsFile(item, parents);
            }
            var fieldData = File.ReadAllBytes(filePath);
            // An item that already exists is updated and a new one is added, both with the file's
            // bytes.
            return GetItem((T)item) != null ? Update(item, fieldData) : Add(item, parents, fieldData);
        }

        private bool SaveFieldData(Guid itemId, byte[] fieldData)
        {
            // Registered items get their bytes replaced; any other item has its bytes saved
            // through SaveItemBytes.
            return Storage.IsItemRegistred(ModuleId, itemId)
                ? Storage.UpdateItemBytes(ModuleId, itemId, fieldData)
                : Storage.SaveItemBytes(ModuleId, ref itemId, fieldData);
        }

        public override bool GetFieldDataByGuid(out byte[] fieldData, Guid itemId)
        {
            // Returns false only when the storage hands back null.
            fieldData = Storage.GetItemBytes(ModuleId, itemId);
            if (fieldData == null)
            {
                return false;
            }
            return true;
        }
    }
}
