/*
 * Byte codes for the bridge device type, marked for data contract serialization.
 */
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    public enum ControllerBridgeType : byte
    {
        /// <summary>
        /// UnknownDevice uses 255, the largest byte, outside the 0 to 5 range, and code 3 has no
        /// member.
        /// </summary>
        [EnumMember]
        UnknownDevice = 255,
        [EnumMember]
        IbNt = 0,
        [EnumMember]
        IbCom = 1,
        [EnumMember]
        IbLite = 2,
        [EnumMember]
        CmEthernet = 4,
        [EnumMember]
        IG500BuiltInEthernet = 5
    }
}
