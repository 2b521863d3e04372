using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;

namespace FenteVo.PersistentStorage.PSClient
{
    /// <summary>
    /// The serializer and predicate filter of one DTO type, as PsClient uses them.
    /// </summary>
    internal interface ISelectFactory
    {
        System.Version ActualVersion { get; }
        BinaryFormatter MaxVersionSerializator { get; }
        List<object> ApplyPredicate(List<object> collection, object predObject);
    }
}
