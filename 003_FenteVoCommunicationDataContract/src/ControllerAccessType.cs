/*
 * Flag bits stored in one byte, so IpAddress and AirGate can combine as 0x03.
 */
using System;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    [Flags]
    public enum ControllerAccessType : byte
    {
        [EnumMember]
        IpAddress = 0x01,
        [EnumMember]
        AirGate = 0x02,
    }
}
