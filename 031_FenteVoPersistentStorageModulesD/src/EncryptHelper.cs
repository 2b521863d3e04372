/*
 * Keeps a per-id map of EncryptData records, each pairing a Password with a Guid, and reads, sets,
 * removes or projects entries in it. The map is passed by ref, so helpers that find it null can
 * allocate an empty one and hand it back to the caller. SetData goes through SetEncryptData to add
 * or overwrite an entry.
 */
using System.Collections.Generic;
using System;

namespace FenteVo.PersistentStorageModules.Dto
{
	internal static class EncryptHelper
	{
        /// <summary>
        /// Returns null both for a null map and for an absent id, so callers cannot tell these
        /// apart from a stored null PasswordData.
        /// </summary>
        internal static Password GetData(ref SerializableDictionary<int, EncryptData> dataPasswords, int internalId)
        {
            if (dataPasswords != null && dataPasswords.ContainsKey(internalId))
            {
                return dataPasswords[internalId].PasswordData;
            }
            else
            {
                return null;
            }
        }

        internal static void SetData(ref SerializableDictionary<int, EncryptData> dataPasswords, int internalId, Password value)
        {
            // A null value removes the entry instead of storing it.
            if (value != null)
            {
                if (dataPasswords != null && dataPasswords.ContainsKey(internalId))
                {
                    // data is found - rewrite old values
                    SetEncryptData(ref dataPasswords, internalId, value, dataPasswords[internalId].PasswordId);
                }
                else
                {
                    // No passwordId is passed, so a new record takes the parameter's default Guid.
                    SetEncryptData(ref dataPasswords, internalId, value);
                }               
            }
            else
            {
                if (dataPasswords != null && dataPasswords.ContainsKey(internalId))
                {
                    dataPasswords.Remove(internalId);
                }
            }
        }

		internal static SerializableDictionary<int, Guid> GetEncryptId(ref SerializableDictionary<int, EncryptData> dataPasswords)
		{
			if (dataPasswords == null)
			{
				dataPasswords = new SerializableDictionary<int, EncryptData>();
			}

			SerializableDictionary<int, Guid> result = new SerializableDictionary<int, Guid>();
			foreach (var record in dataPasswords)
			{
				result.Add(record.Key, record.Value.PasswordId);
			}

			return result;
		}

		internal static SerializableDictionary<int, Password> GetEncryptData(ref SerializableDictionary<int, EncryptData> dataPasswords)
		{
			if (dataPasswords == null)
			{
				dataPasswords = new SerializableDictionary<int, EncryptData>();
			}

			SerializableDictionary<int, Password> result = new SerializableDictionary<int, Password>();
			foreach (var record in dataPasswords)
			{
				result.Add(record.Key, record.Value.PasswordData);
			}

			return result;
		}

		internal static SerializableDictionary<int, EncryptData> GetAll(ref SerializableDictionary<int, EncryptData> dataPasswords)
		{
			if (dataPasswords == null)
			{
				dataPasswords = new SerializableDictionary<int, EncryptData>();
				// The result is a separate empty instance from the one assigned through ref, so
				// adding to it leaves the caller's map unchanged.
				return new SerializableDictionary<int, EncryptData>();
			}

			// The caller's own instance is returned, so edits to the result change the stored map.
			return dataPasswords;
		}

		internal static bool SetEncryptData(ref SerializableDictionary<int, EncryptData> dataPasswords, int internalId, Password passwordData, Guid passwordId = default(Guid))
		{
            if (dataPasswords == null)
            {
                dataPasswords = new SerializableDictionary<int, EncryptData>();
            }

			if (!dataPasswords.ContainsKey(internalId))
			{
				dataPasswords.Add(internalId, new EncryptData(passwordId, passwordData));
			}
			else
			{
				// An existing record is changed in place, and a call that omits passwordId also
				// resets its id to the default.
				dataPasswords[internalId].PasswordData = passwordData;
				dataPasswords[internalId].PasswordId = passwordId;
			}

			return true;
		}
	}
}
