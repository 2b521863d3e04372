/*
 * Int-keyed maps of password ids, passwords and combined entries. SetEncryptData returns a bool,
 * and an omitted passwordId becomes Guid.Empty.
 */
using System;

namespace FenteVo.PersistentStorageModules.Dto
{
    public interface IEncryptData
    {
        SerializableDictionary<int, Guid> GetEncryptId();

        SerializableDictionary<int, Password> GetEncryptData();

        SerializableDictionary<int, EncryptData> GetAll();

        bool SetEncryptData(int internalId, Password passwordData, Guid passwordId = default(Guid));

    }
}
