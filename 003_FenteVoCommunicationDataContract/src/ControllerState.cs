/*
 * Holds a controller status snapshot as independent serializable flags plus an integer version. No
 * code here relates the flags, so any combination can be carried, and each flag defaults to false
 * and the version to 0 until set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
namespace FenteVo.Communication.DataContracts
{
    [DataContract]
    [SuppressMessage("Documentation Rules", "SA1649:FileHeaderFileNameDocumentationMustMatchTypeName", Justification = "Not actual for this approach.")]
    public class ControllerState
    {
        #region Public Properties
        /// <summary>
        /// Without a Name set, each DataMember is written under its property name, so renaming a
        /// property here changes the serialized contract.
        /// </summary>
        [DataMember]
        public bool IsTerminalLocked { get; set; }
        [DataMember]
        public bool IsControllerSealed { get; set; }
        [DataMember]
        public bool IsProgramming { get; set; }
        [DataMember]
        public bool IsInitializing { get; set; }
        [DataMember]
        public bool IsCommandingLocked { get; set; }
        [DataMember]
        public bool IsModeChangeLocked { get; set; }
        [DataMember]
        public bool IsAlarmActive { get; set; }
        [DataMember]
        public bool IsHornActive { get; set; }
        [DataMember]
        public bool IsInvalidSoftwareDongle { get; set; }

        [DataMember]
        public bool IsFakeIdChipDetected { get; set; }

        [DataMember]
        public int CommunicationModuleVersion { get; set; }
        #endregion
    }
}
