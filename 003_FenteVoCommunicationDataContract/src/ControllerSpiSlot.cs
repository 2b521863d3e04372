/*
 * Slot selection serialized as a data contract; AB is 0x03, the bits of A and B together.
 */
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    public enum ControllerSpiSlot : byte
    {
        [EnumMember]
        NotDefined = 0x00,
        [EnumMember]
        A = 0x01,
        [EnumMember]
        B = 0x02,
        [EnumMember]
        AB = 0x03,
    }
}
