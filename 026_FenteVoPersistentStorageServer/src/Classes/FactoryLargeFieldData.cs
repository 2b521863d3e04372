/*
 * Keeps item metadata in the base index like any factory, and stores each item's large content as
 * a separate storage item under the item's own id. Content goes in and out only as files: saving
 * reads a file path into bytes, and fetching writes the bytes to a temporary file. Deleting an
 * item removes both its index entry and its content.
 */
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorageModules.Dto;
using FenteVo.PersistentStorage.Server.Properties;
using System;
using System.Collections.Generic;

using System.IO;

namespace FenteVo.PersistentStorage.Server.Classes
{
    public class FactoryLargeFieldData<T> : AFactoryStd<T>
        where T : ItemDto
    {
        public FactoryLargeFieldData(IPersistentStorage persistentStorage, Guid module, CoreObjectType type)
            : base(persistentStorage, module, type)
        {
        }

        /// <summary>
        /// Because this hides rather than overrides, calls through the base type or the interface
        /// still reach the base Add. That includes the call inside the base SaveFieldDataAsFile.
        /// </summary>
        new public bool Add(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, byte[] fieldData = null)
        {
            return false;
        }

        #region Delete operations

        public override bool Delete(Guid itemId)
        {
            // The base removes the index entry and saves the index first, so an unknown id stops
            // here before any content is touched.
            if (!base.Delete(itemId))
            {
                return false;
            }

            // An item saved without a file has no content entry, and that still counts as a
            // successful delete.
            if (!Storage.IsItemRegistred(ModuleId, itemId))
            {
                return true;
            }

            return Storage.RemoveItem(ModuleId, itemId, true);
        }
        #endregion

        #region GetSetFieldData operations

        public override bool GetFieldDataByGuid(out byte[] fieldData, Guid itemId)
        {
            fieldData = null;
            return false;
        }

        public override bool GetFieldDataAsFile(Guid itemId, out string filePath)
        {
            var fileBytes = Storage.GetItemBytes(ModuleId, itemId);
            filePath = null;
            if (fileBytes == null)
            {
                return false;
            }
            var item = GetItem(itemId) as IDtoFdFileName;
            // The random name keeps concurrent fetches apart. When the item carries an original
            // file name, the random name becomes a folder and the file keeps its original name
            // inside it.
            filePath = Path.Combine(Cooperation.Paths.GetFenteVoPcSuiteDocumentsDir(), "Temp", Path.GetRandomFileName());
            if (item != null && !string.IsNullOrEmpty(item.FdFileName))
            {
                Directory.CreateDirectory(filePath);
                filePath = Path.Combine(filePath, item.FdFileName);
            }
            try
            {
                using (Stream readStream = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                {
                    // OpenOrCreate does not truncate, so without this an existing longer file
                    // would keep stale trailing bytes.
                    readStream.SetLength(0);
                    readStream.Write(fileBytes, 0, fileBytes.Length);
                    return true;
                }
            }
            catch (Exception e)
            {
                Storage.LogObjectMessage(this, string.Format(Resources.ErrorLargeFieldDataGet, e.Message));
            }
            return false;
        }

        /// <summary>
        /// Adds or updates the item; the file's content is kept as the storage item of the same id.
        /// </summary>
        public override bool SaveFieldDataAsFile(object item, Dictionary<CoreObjectType, List<ItemDto>> parents = null, string filePath = null)
        {
            // With no path this only adds or updates the metadata through the base logic, and
            // stored content is left as it is.
            if (string.IsNullOrEmpty(filePath))
            {
                return base.SaveFieldDataAsFile(item, parents);
            }
            var itemId = ((T)item).Id;
            // The file is read before the index is touched, so an unreadable file leaves both the
            // index and the content unchanged.
            var fileBytes = GetItemBytes(filePath);
            if (fileBytes == null || !base.SaveFieldDataAsFile(item, parents))
            {
                return false;
            }
            // The content entry shares the item's id. An existing entry is overwritten, and
            // otherwise a new one is created.
            return Storage.IsItemRegistred(ModuleId, itemId)
                ? Storage.UpdateItemBytes(ModuleId, itemId, fileBytes)
                : Storage.SaveItemBytes(ModuleId, ref itemId, fileBytes);
        }

        private byte[] GetItemBytes(string filePath)
        {
            try
            {
                // FileShare.None makes the read fail while another handle has the file open. The
                // failure is logged and turns into null.
                using (Stream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (var mem = new MemoryStream())
                    {
                        fileStream.CopyTo(mem);
                        return mem.ToArray();
                    }
                }
            }
            catch (Exception e)
            {
                Storage.LogObjectMessage(this, string.Format(Resources.ErrorLargeFieldDataSave, e.Message));
            }
            return null;
        }
        #endregion
    }
}
