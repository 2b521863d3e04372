using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace FenteVo.PersistentStorageModules.Dto
{
    /// <summary>
    /// Dictionary that travels through BinaryFormatter (stored items, WCF byte arrays) and, as a
    /// collection data contract, through WCF parameters. Unlike Dictionary, it is filled as soon as
    /// it is deserialized, so the deserialization constructors of the DTOs can read its entries.
    /// </summary>
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
    {
        public SerializableDictionary()
        {
        }

        protected SerializableDictionary(SerializationInfo info, StreamingContext context)
        {
            var keys = (TKey[])info.GetValue("Keys", typeof(TKey[]));
            var values = (TValue[])info.GetValue("Values", typeof(TValue[]));
            for (var i = 0; i < keys.Length; i++)
            {
                Add(keys[i], values[i]);
            }
        }

        /// <inheritdoc />
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Keys", Keys.ToArray());
            info.AddValue("Values", Values.ToArray());
        }
    }
}

namespace FenteVo.PersistentStorageModules.Dto.Helper
{
}
