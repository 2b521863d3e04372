using System;
using System.Runtime.Serialization;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the record of a substitute (protection) switch.
    /// </summary>
    [DataContract]
    public class SubstituteSwitch
    {
        /// <summary>
        /// The index of the switch.
        /// </summary>
        [DataMember]
        public int Index { get; set; }
        /// <summary>
        /// The value of the switch. 0 - inactive, 1 - active
        /// </summary>
        [DataMember]
        public int Value { get; set; }
    }
}
