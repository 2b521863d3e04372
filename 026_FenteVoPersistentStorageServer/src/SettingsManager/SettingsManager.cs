/*
 * Public entry point for storing named settings per product, backed either by an XML file at a
 * path or by the persistent storage. The constructor picks the SettingsStorage implementation, and
 * every method forwards to it. Omitting productGuid uses Guid.Empty, so unscoped settings share
 * that one product key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    /// <summary>
    /// This class provide max 2 levels of storage and settings item has to be serializable
    /// </summary>
    public class SettingsManager
    {
        #region FIELDS

        readonly SettingsStorage _settingsStorage;        
        #endregion

        #region PUBLIC
        public SettingsManager(string filePath)
        {
            // FileSettings throws ArgumentException if the file cannot be created or parsed.
            _settingsStorage = new FileSettings(filePath);
        }

        public SettingsManager(IPersistentStorage persistentStorage)
        {
            // Registers the settings module in the persistent storage if needed, and throws if
            // that fails.
            _settingsStorage = new PersistantStorageSettings(persistentStorage);
        }


        public bool SaveSettings(object item, string itemId, Guid productGuid = new Guid())
        {
            // Only null, strings, byte arrays and ISerializable objects are accepted, and only
            // with a non-empty item id. Anything else returns false without touching storage.
            if (item == null
                || item is String
                || item is Byte[]
                || item is ISerializable)
            {
                if (!string.IsNullOrEmpty(itemId))
                {
                    return _settingsStorage.SaveSettingsItem(item, itemId, productGuid);
                }
            }
            return false;
		}

        /// <summary>
        /// The element type is limited to ISerializable by the generic constraint rather than by a
        /// runtime check.
        /// </summary>
        public bool SaveListOfSettings<T>(List<T> settingsItemsList, string itemId, Guid productGuid = new Guid()) where T : ISerializable
        {
			return _settingsStorage.SaveListOfSettings(settingsItemsList, itemId, productGuid);
        }

        public bool GetStringSettings(out string item, string itemId, Guid productGuid = new Guid())
        {
			return _settingsStorage.GetSettingsItem(out item, itemId, productGuid);
        }

        public bool GetByteArray(out Byte[] item, string itemId, Guid productGuid = new Guid())
        {
			return _settingsStorage.GetSettingsItem(out item, itemId, productGuid);
        }

        public bool GetObjectSettings<T>(out T item, string itemId, Guid productGuid = new Guid())            
            where T:ISerializable
        {
			return _settingsStorage.GetSettingsItem(out item, itemId, productGuid);
        }

        public bool GetListObjectSettings<T>(out List<T> item, string itemId, Guid productGuid = new Guid())
            where T : ISerializable
        {
            return _settingsStorage.GetListSettingsItem(out item, itemId, productGuid);
        }


		/// <summary>
		/// The return value says whether the id list could be read. exists is true only when it was
		/// read and contains itemId, and List.Contains compares strings case-sensitively.
		/// </summary>
		public bool ExistsSettings(out bool exists, string itemId, Guid productGuid = new Guid())
		{

            List<string> itemIdList;
		    if(_settingsStorage.GetSettingsItemIds(out itemIdList, productGuid)) 
            {
                exists = itemIdList != null && itemIdList.Contains(itemId);
                return true;
		    }
			exists = false;
			return false;
		}

		public bool GetSettingsItemIds(out List<string> itemIdList, Guid productGuid = new Guid())
		{
			return _settingsStorage.GetSettingsItemIds(out itemIdList, productGuid);
		}
        
        #endregion
    }
}
