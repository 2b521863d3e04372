using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Controller discovery type
    /// </summary>
    public enum ControllerDiscoveryType : byte
    {
        /// <summary>
        /// controller discovering an IP address
        /// </summary>
        [EnumMember]
        Ethernet = 0x01,

        /// <summary>
        /// controller discovering on USB subsystem
        /// </summary>
        [EnumMember]
        USB = 0x02
    }
}
