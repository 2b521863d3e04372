/*
 * Pairs one controller command with one value for serialization; both are references that stay
 * null unless assigned, and nothing here requires either to be set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerStatisticItem
    {
        #region Public Properties
        [DataMember]
        public ControllerCommand Command { get; set; }
        [DataMember]
        public ControllerValue Value { get; set; }
        #endregion
    }
}
