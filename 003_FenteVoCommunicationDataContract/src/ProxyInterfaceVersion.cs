/*
 * Major and Minor carry the interface version numbers 16 and 0 as enum values.
 */
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public enum ProxyInterfaceVersion : int
    {
        [EnumMember]
        Major = 0x10, // 16
        [EnumMember]
        Minor = 0x00,
    }
}
