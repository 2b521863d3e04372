/*
 * Converts a 32-bit communication status word to and from a set of named flags, a controller-id
 * bit group and a module version field. Load tests each flag at a fixed bit position, and Save
 * rebuilds the word from zero using the same positions, so the two methods must be changed
 * together to keep the layout in step. Bits 0 and 15 are neither read nor written, so a Load
 * followed by a Save returns them as zero.
 */
namespace FenteVo.Controller.Entities
{
    using FenteVo.Cooperation;
    using FenteVo.Cooperation.IO;

    public class CommunicationState
    {
        /// <summary>
        /// Selects bits 10, 20 and 30, which lie between the flag groups; they are kept in place,
        /// not shifted down.
        /// </summary>
        private const uint ControllerIdMask = 0x40100400u;
        public uint ControllerId { get; set; }
        public byte CommunicationModuleVersion { get; set; }
        public bool IsDisplayStateChanged { get; set; }
        public bool IsConfigurationInvalid { get; set; }
        public bool IsNewHistoryRecord { get; set; }
        public bool IsInvalidPParameters { get; set; }
        public bool IsInvalidRParameters { get; set; }
        public bool IsHistoryEmptied { get; set; }
        public bool IsHistoryFilled { get; set; }
        public bool IsPParameterChanged { get; set; }
        public bool IsRParameterChanged { get; set; }
        public bool IsAlarmListNotEmpty { get; set; }
        public bool IsAlarmListChanged { get; set; }
        public bool IsNewAlarmListRecord { get; set; }
        public bool IsTerminalLocked { get; set; }
        public bool IsDiagnosticCodesChanged { get; set; }
        public bool IsControllerSealed { get; set; }
        public bool IsExtendedModulesChanged { get; set; }
        public bool IsWriteLogForbidden { get; set; }
        public bool IsDedicatedCommunicationObjectsChanged { get; set; }
        public bool IsProgramming { get; set; }
        public bool IsInitializing { get; set; }
        public bool IsRemoteCommunicationDetected { get; set; }
        public bool IsCommandingLocked { get; set; }
        /// <summary>
        /// Decodes a status word. Each flag is one bit tested by position, ControllerId keeps the
        /// masked bits unshifted, and the version is read by GetByte with arguments 24 and 5,
        /// matching positions 24 to 28, which no flag occupies. For example, 0x00000402 sets only
        /// IsDisplayStateChanged and gives ControllerId 0x400.
        /// </summary>
        public static CommunicationState Load(uint data) => new CommunicationState
        {
          IsDisplayStateChanged = BitsOperator.GetBit(data, 1),
          IsConfigurationInvalid = BitsOperator.GetBit(data, 2),
          IsNewHistoryRecord = BitsOperator.GetBit(data, 3),
          IsInvalidPParameters = BitsOperator.GetBit(data, 4),
          IsInvalidRParameters = BitsOperator.GetBit(data, 5),
          IsHistoryEmptied = BitsOperator.GetBit(data, 6),
          IsHistoryFilled = BitsOperator.GetBit(data, 7),
          IsPParameterChanged = BitsOperator.GetBit(data, 8),
          IsRParameterChanged = BitsOperator.GetBit(data, 9),
          IsAlarmListNotEmpty = BitsOperator.GetBit(data, 11),
          IsAlarmListChanged = BitsOperator.GetBit(data, 12),
          IsNewAlarmListRecord = BitsOperator.GetBit(data, 13),
          IsTerminalLocked = BitsOperator.GetBit(data, 14),
          IsDiagnosticCodesChanged = BitsOperator.GetBit(data, 16),
          IsControllerSealed = BitsOperator.GetBit(data, 17),
          IsExtendedModulesChanged = BitsOperator.GetBit(data, 18),
          IsWriteLogForbidden = BitsOperator.GetBit(data, 19),
          IsDedicatedCommunicationObjectsChanged = BitsOperator.GetBit(data, 21),
          IsProgramming = BitsOperator.GetBit(data, 22),
          IsInitializing = BitsOperator.GetBit(data, 23),
          IsRemoteCommunicationDetected = BitsOperator.GetBit(data, 29),
          IsCommandingLocked = BitsOperator.GetBit(data, 31),
          ControllerId = data & ControllerIdMask,
          CommunicationModuleVersion = BitsOperator.GetByte(data, 24, 5)
        };

        /// <summary>
        /// Encodes the flags, then adds ControllerId, and last writes the version into its field.
        /// The addition equals a bitwise OR only while ControllerId has no bits outside the mask,
        /// as after Load; any other bit could carry into a flag position.
        /// </summary>
        public uint Save() => ((0u).SetBit(IsDisplayStateChanged, 1).SetBit(IsConfigurationInvalid, 2).
          SetBit(IsNewHistoryRecord, 3).SetBit(IsInvalidPParameters, 4).SetBit(IsInvalidRParameters, 5).
          SetBit(IsHistoryEmptied, 6).SetBit(IsHistoryFilled, 7).SetBit(IsPParameterChanged, 8).SetBit(IsRParameterChanged, 9).
          SetBit(IsAlarmListNotEmpty, 11).SetBit(IsAlarmListChanged, 12).SetBit(IsNewAlarmListRecord, 13).SetBit(IsTerminalLocked, 14).
          SetBit(IsDiagnosticCodesChanged, 16).SetBit(IsControllerSealed, 17).SetBit(IsExtendedModulesChanged, 18).
          SetBit(IsWriteLogForbidden, 19).SetBit(IsDedicatedCommunicationObjectsChanged, 21).SetBit(IsProgramming, 22).
          SetBit(IsInitializing, 23).SetBit(IsRemoteCommunicationDetected, 29).SetBit(IsCommandingLocked, 31) + ControllerId).SetBits(CommunicationModuleVersion, 24, 5);
    }
}
