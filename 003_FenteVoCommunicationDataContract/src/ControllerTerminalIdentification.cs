/*
 * Identifies a terminal by a byte id and a byte instance, so each ranges from 0 to 255; both
 * default to 0 until assigned.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerTerminalIdentification
    {
        #region Public Members
        [DataMember]
        public byte TerminalId { get; set; }

        [DataMember]
        public byte TerminalInstance { get; set; }
        #endregion
    }
}
