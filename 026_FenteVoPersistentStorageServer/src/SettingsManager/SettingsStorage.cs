/*
 * Converts settings values to and from in-memory byte streams and leaves the actual storage to
 * subclasses through abstract stream and item-id methods. Saving picks an encoding from the
 * runtime type of the value: strings become UTF-16 bytes, byte arrays are written as they are,
 * ISerializable objects and lists are binary-serialized, and null is saved as a null stream.
 * Reading fetches the stream from the subclass and decodes it according to the requested type
 * parameter, so a value must be read back with the same kind of type it was saved as. Exceptions
 * raised while serializing or decoding are caught and returned as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using FenteVo.PersistentStorage.Server.PersistentStorageIOLayer;
using FenteVo.PersistentStorage.Server.ServerWcfLib;

namespace FenteVo.PersistentStorage.Server.SettingsManager
{
    abstract class SettingsStorage
    {
        #region FIELDS
        #endregion

        #region PRIVATE
        private bool SaveString(string item, string itemId, Guid productGuid)
        {
            if (item != null)
            {
                // The stream is passed on with its position at the end of the written data, so
                // readers set Position back to 0 before reading.
                var ms = new MemoryStream();
                // Encoding.Unicode is UTF-16 little-endian, two bytes per character: "ab" becomes
                // 4 bytes.
                var b = Encoding.Unicode.GetBytes(item);
                ms.Write(b, 0, b.Length);
                return SaveStream(ms, itemId, productGuid);
            }
            // Returning false for null lets SaveSettingsItem go on to the next conversion when the
            // "as" cast did not match.
            return false;
        }

        private bool SaveByteArray(Byte[] byteArray, string itemId, Guid productGuid)
        {
            if (byteArray != null)
            {
                var ms = new MemoryStream();
                ms.Write(byteArray, 0, byteArray.Length);
                return SaveStream(ms, itemId, productGuid);
            }
            return false;
        }

        private bool SaveISerializable(ISerializable serializable, string itemId, Guid productGuid)
        {
            if (serializable != null)
            {
                var ms = new MemoryStream();
                try
                {
                    var bf = new BinaryFormatter();
                    bf.Serialize(ms, serializable);
                    return SaveStream(ms, itemId, productGuid);
                }
                catch
                {
                    // Exceptions from either Serialize or SaveStream end up here, and the method
                    // reports false.
                    ms.Dispose();
                }
            }
            return false;
        }

		/// <summary>
		/// A null list is stored with the same null marker as a single null item, and
		/// GetListSettingsItem then returns true with a null list.
		/// </summary>
		public bool SaveListOfSettings<T>(List<T> settingsItemsList, string itemId, Guid productGuid) where T : ISerializable
		{
            var ms = new MemoryStream();
			try
		    {
                if (settingsItemsList == null)
					return SaveNull(itemId, productGuid);

				var bf = new BinaryFormatter();
				bf.Serialize(ms, settingsItemsList);
				return SaveStream(ms, itemId, productGuid);
			}
				catch { ms.Dispose(); }
					return false;
        }

		private bool SaveNull(string itemId, Guid productGuid)
		{
			// A null stream is the stored form of a null value, which GetSettingsItem turns back
			// into default(T).
			return SaveStream(null, itemId, productGuid);
		}

        /// <summary>
        /// Each helper receives the result of an "as" cast, so a value of the wrong kind arrives as
        /// null and is rejected. This means at most one helper actually saves. A non-null value
        /// that is none of these kinds returns false.
        /// </summary>
        public bool SaveSettingsItem(object item, string itemId, Guid productGuid)
        {
            if (SaveString(item as string, itemId, productGuid))
                return true;
            if (SaveByteArray(item as Byte[], itemId, productGuid))
                return true;
            if (SaveISerializable(item as ISerializable, itemId, productGuid))
                return true;
            if (item == null && SaveNull(itemId, productGuid))
                return true;

            return false;
        }


        /// <summary>
        /// The decoding is chosen from T, not from what was stored, and a T that is not string,
        /// byte[] or an ISerializable type returns false even when the item exists.
        /// </summary>
        public bool GetSettingsItem<T>(out T item, string itemId, Guid productGuid)
        {
            item = default(T);
            MemoryStream ms;
            if (GetStream(out ms, itemId, productGuid))
            {
                if (ms == null)
                {
                    item = default(T);
                    return true;
                }
                if (typeof(T) == typeof(string))
                    return GetSettingsItemAsString(ref item, ms);
                if (typeof(T) == typeof(Byte[]))
                    return GetSettingsItemAsByteArray(ref item, ms);
                if (IsISerializableObjectType(typeof(T)))
                    return GetSettingsItemAsISerializableObject(ref item, ms);
            }
            return false;
        }

        private static bool GetSettingsItemAsISerializableObject<T>(ref T item, MemoryStream ms)
        {
            try
            {
                // The stream may still be positioned at its end, and deserializing from there
                // would fail.
                ms.Position = 0;
                var bf = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                item = (T)bf.Deserialize(ms);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool GetSettingsItemAsByteArray<T>(ref T item, MemoryStream ms)
        {
            try
            {
                // The double cast through object is needed because T is generic; it only succeeds
                // when T is byte[], which GetSettingsItem has already checked.
                var buff = new byte[ms.Length];
                ms.Position = 0;
                // The int cast limits a value to int.MaxValue bytes.
                ms.Read(buff, 0, (int)ms.Length);
                item = (T)((Object)buff);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static bool GetSettingsItemAsString<T>(ref T item, MemoryStream ms)
        {
            try
            {
                var buff = new byte[ms.Length];
                ms.Position = 0;
                ms.Read(buff, 0, (int)ms.Length);
                // Decodes with UTF-16, matching SaveString.
                item = (T)((Object)Encoding.Unicode.GetString(buff));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true with a null list when a null was stored, and false when GetStream fails or
        /// deserialization throws.
        /// </summary>
        public bool GetListSettingsItem<T>(out List<T> item, string itemId, Guid productGuid)
            where T : ISerializable
        {
            item = null;
            try
            {                
                MemoryStream ms;
                    if (GetStream(out ms, itemId, productGuid))
                    {
                        if (ms != null)
                        {
                            ms.Position = 0;
                            var bf = new BinaryFormatter { Binder = new AllowedTypesBinder() };
                            item = (List<T>)bf.Deserialize(ms);
                        }
                        return true;
                    }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Looks only at the interfaces the type implements, whether it declares them itself or
        /// inherits them.
        /// </summary>
        private bool IsISerializableObjectType(Type t)
        {
            var serializableBaseType = typeof(ISerializable);
            foreach (var itfType in t.GetInterfaces())
            {
                if (itfType == serializableBaseType)
                    return true;
            }
            return false;
        }
        #endregion

        #region INTERNAL

        /// <summary>
        /// Implementations report a stored null by returning true with a null stream.
        /// </summary>
        protected abstract bool GetStream(out MemoryStream ms, string itemId, Guid productGuid = new Guid());
        protected abstract bool SaveStream(MemoryStream ms, string itemId, Guid productGuid = new Guid());

		protected abstract bool GetItemIds(out List<string> itemIdList, Guid productGuid = new Guid());


        /// <summary>
        /// Exceptions from the subclass are turned into false with a null list.
        /// </summary>
        public bool GetSettingsItemIds(out List<string> itemIdList, Guid productGuid)
        {
			try
			    {
				    return GetItemIds(out itemIdList, productGuid);
				}
				catch 
                {
					itemIdList = null;
					return false;
				}
        }
        #endregion
    }
}
