/*
 * Extends ControllerComObject with three name collections and three flags, all serialized as data
 * members; readers must allow for any collection being missing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerValue : ControllerComObject
    {
        #region Public Properties
        /// <summary>
        /// This class creates none of the name collections, so a newly constructed value has all
        /// three set to null.
        /// </summary>
        [DataMember]
        public ControllerNameCollection BitNames { get; set; }
        [DataMember]
        public ControllerNameCollection BitPrefixNames { get; set; }
        [DataMember]
        public ControllerNameCollection FullBitNames { get; set; }
        [DataMember]
        public bool IsExplicitBitNameList { get; set; }
        [DataMember]
        public bool IsNameIndex { get; set; }
        [DataMember]
        public bool HasState { get; set; }
        #endregion
    }
}
