/*
 * Holds a controller time stamp whose engine hours, index and time are nullable, so each may be
 * absent on its own, while PreMortem is always present and defaults to false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerTimeStamp
    {
        #region Public Members
        [DataMember]
        public TimeSpan? EngineHours { get; set; }

        [DataMember]
        public ushort? Index { get; set; }

        [DataMember]
        public bool PreMortem { get; set; }

        [DataMember]
        public DateTime? Time { get; set; }
        #endregion
    }
}
