using System;
using System.Runtime.Serialization;

namespace FenteVo.Communication.DataContracts
{
    /// <summary>
    /// Defines the individual parts of the whole connection process
    /// that can be skipped, if not needed. 
    /// </summary>
    [Flags]
    [DataContract]
    public enum ControllerConnectionParts
    {
        /// <summary>
        /// Each part is a separate bit so several parts can be combined in one value, e.g.
        /// 0x01|0x10 is 0x11.
        /// </summary>
        [EnumMember]
        Configuration = 0x01,
        [EnumMember]
        ParameterDataBulkChangeOnly = 0x02,
        [EnumMember]
        UserManagement = 0x04,
        [EnumMember]
        ParameterDataAll = 0x08,
        [EnumMember]
        ParameterDateTime = 0x10,
        [EnumMember]
        SetControllerModeToOff = 0x20,
    }
}
