/*
 * Carries two serializable terminal settings, a selected language index and a flag allowing
 * sub-groups; the index is a plain int with no range check here.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerTerminalSettings
    {
        #region Public Members
        [DataMember]
        public int SelectedControllerLanguageIndex { get; set; }

        [DataMember]
        public bool SubGroupsAllowed { get; set; }
        #endregion
    }
}
