/*
 * Converts a 32-bit controller status word to and from named flags plus a group of screen-hiding
 * bits held as a BitArray. Load and Save use the same fixed positions. Bits 0 to 7 hold the mode,
 * edit, power, terminal, alarm, stop, horn and blackout flags, a field starting at bit 8 holds the
 * screen flags, and bits 25 to 31 hold the dongle and ID chip flags. Bit 24 is neither read nor
 * written, so it comes back as zero after a Load and a Save.
 */
namespace FenteVo.Controller.Entities
{
    using System.Collections;
    using System.Linq;
    using FenteVo.Cooperation;
    using FenteVo.Cooperation.IO;

    public class ControllerState
    {
        public BitArray HidingScreensFlags { get; set; }
        public bool IsAlarmActive { get; set; }
        public bool IsDonglePasswordEntered { get; set; }
        public bool IsDongleReadingError { get; set; }
        public bool IsEepromIdChipInvalidCrc { get; set; }
        public bool IsEepromIdChipReadingError { get; set; }
        public bool IsFakeIdChipDetected { get; set; }
        public bool IsFastEditLocked { get; set; }
        public bool IsHornActive { get; set; }
        public bool IsInteliVision8Blackout { get; set; }
        public bool IsInvalidSoftwareDongle { get; set; }
        public bool IsModeChangeLocked { get; set; }
        public bool IsOtpIdChipReadingError { get; set; }
        public bool IsReducePowerConsumptionRequired { get; set; }
        public bool IsStopButtonDelayed { get; set; }
        public bool IsTerminalChange { get; set; }

        /// <summary>
        /// GetFlags reads the screen flags with arguments 8 and 16, and Save writes them back with
        /// the same pair, so a change to one call needs the same change to the other.
        /// </summary>
        public static ControllerState Load(uint data) => new ControllerState
        {
          IsModeChangeLocked = BitsOperator.GetBit(data, 0),
          IsFastEditLocked = BitsOperator.GetBit(data, 1),
          IsReducePowerConsumptionRequired = BitsOperator.GetBit(data, 2),
          IsTerminalChange = BitsOperator.GetBit(data, 3),
          IsAlarmActive = BitsOperator.GetBit(data, 4),
          IsStopButtonDelayed = BitsOperator.GetBit(data, 5),
          IsHornActive = BitsOperator.GetBit(data, 6),
          IsInteliVision8Blackout = BitsOperator.GetBit(data, 7),
          HidingScreensFlags = BitsOperator.GetFlags(data, 8, 16),
          IsInvalidSoftwareDongle = BitsOperator.GetBit(data, 25),
          IsFakeIdChipDetected = BitsOperator.GetBit(data, 26),
          IsDonglePasswordEntered = BitsOperator.GetBit(data, 27),
          IsDongleReadingError = BitsOperator.GetBit(data, 28),
          IsOtpIdChipReadingError = BitsOperator.GetBit(data, 29),
          IsEepromIdChipReadingError = BitsOperator.GetBit(data, 30),
          IsEepromIdChipInvalidCrc = BitsOperator.GetBit(data, 31)
        };

        /// <summary>
        /// A null HidingScreensFlags is written as an empty 8-bit array, which sets all screen bits
        /// to zero. Single requires the converted array to hold exactly one byte and throws
        /// otherwise.
        /// </summary>
        public uint Save() => (0u).
          SetBit(IsModeChangeLocked, 0).SetBit(IsFastEditLocked, 1).SetBit(IsReducePowerConsumptionRequired, 2).SetBit(IsTerminalChange, 3).SetBit(IsAlarmActive, 4).
          SetBit(IsStopButtonDelayed, 5).SetBit(IsHornActive, 6).SetBit(IsInteliVision8Blackout, 7).
          SetBits((HidingScreensFlags ?? new BitArray(8)).ToByteArray().Single(), 8, 16).SetBit(IsInvalidSoftwareDongle, 25).
          SetBit(IsFakeIdChipDetected, 26).SetBit(IsDonglePasswordEntered, 27).SetBit(IsDongleReadingError, 28).
          SetBit(IsOtpIdChipReadingError, 29).SetBit(IsEepromIdChipReadingError, 30).SetBit(IsEepromIdChipInvalidCrc, 31);
    }
}
