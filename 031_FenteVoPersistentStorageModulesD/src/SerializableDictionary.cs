using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Dictionary that travels through BinaryFormatter (stored items, WCF byte arrays) and, as a
    /// collection data contract, through WCF parameters.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace FenteVo.PersistentStorageModules.Dto.Helper
{
}
