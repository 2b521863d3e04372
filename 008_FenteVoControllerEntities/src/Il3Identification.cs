using System;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents IL3 identification.
    /// </summary>
    public class Il3Identification : Identification
    {
        /// <summary>
        /// Structure version 1 adds the firmware branch and version 2 adds the USB product Id.
        /// Higher versions are rejected.
        /// </summary>
        private const int LastSupportedStuctureVersion = 2;

        /// <summary>
        /// Starts empty so that Save works on an instance that was never loaded.
        /// </summary>
        private string _hardwareName = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="Il3Identification" /> class.
        /// </summary>
        public Il3Identification()
        {
        }

        /// <summary>
        /// Gets the type of the controller.
        /// </summary>
        public ControllerType ControllerId { get; private set; }

        /// <summary>
        /// Gets the firmware branch.
        /// </summary>
        public byte? FirmwareBranch { get; private set; }

        /// <summary>
        /// Gets the type of the firmware.
        /// </summary>
        public byte ApplicationType { get; private set; }

        /// <summary>
        /// Gets the type of the hardware.
        /// </summary>
        public byte HardwareType { get; private set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public uint SerialNumber { get; private set; }

        /// <summary>
        /// Gets the hardware version.
        /// </summary>
        public byte HardwareVersion { get; private set; }

        /// <summary>
        /// Gets the name of the hardware.
        /// </summary>
        public override string HardwareName => _hardwareName;

        /// <summary>
        /// Gets the resistance of the heating foil.
        /// </summary>
        public byte HeatingFoilResistance { get; private set; }

        /// <summary>
        /// Gets the controller hardware features.
        /// </summary>
        public ushort HardwareFeatures { get; private set; }

        /// <summary>
        /// Gets the version of the identification structure.
        /// </summary>
        public byte Version { get; private set; }

        /// <summary>
        /// Gets the product's USB product Id.
        /// </summary>
        public ushort? UsbProductId { get; private set; }

        /// <summary>
        /// Loads identification data from binary reader.
        /// </summary>
        /// <param name="binaryReader">The binary reader.</param>
        /// <exception cref="System.NotSupportedException">This format version isn't supported.</exception>
        /// <exception cref="System.ArgumentException">Wrong CRC.</exception>
        protected override void Load(BinaryReader binaryReader)
        {
            // The IL3 data starts 36 bytes into the block. The next 32 bytes are 30 data bytes and
            // a 2-byte CRC.
            binaryReader.ReadBytes(36, false);

            var controllerId = binaryReader.ReadByte();
            // Unknown controller ids map to 0 instead of an undefined enum value.
            ControllerId = Enum.IsDefined(typeof(ControllerType), (int) controllerId) ? (ControllerType) controllerId : 0;

            FirmwareBranch = binaryReader.ReadByte();
            ApplicationType = binaryReader.ReadByte();
            HardwareType = binaryReader.ReadByte();
            // Unlike the EEPROM identification, the serial number is read without swapping its
            // bytes.
            SerialNumber = binaryReader.ReadUInt32();
            HardwareVersion = binaryReader.ReadByte();
            _hardwareName = binaryReader.ReadStringNullTerminated(15, Encoding.ASCII);
            HeatingFoilResistance = binaryReader.ReadByte();
            HardwareFeatures = binaryReader.ReadUInt16();
            UsbProductId = binaryReader.ReadUInt16();

            Version = binaryReader.ReadByte();

            // These fields are always read from the buffer and then cleared when the structure
            // version predates them.
            if (Version < 1) {
                FirmwareBranch = null;
            }

            if (Version < LastSupportedStuctureVersion) {
                UsbProductId = null;
            }

            // The version check comes before the CRC check, so an unsupported version throws
            // NotSupportedException even when the CRC is correct.
            if (Version > LastSupportedStuctureVersion) {
                throw new NotSupportedException("This format version isn't supported.");
            }

            var crc = binaryReader.ReadUInt16();
            binaryReader.SaveAndSetPosition(binaryReader.Position - 32);
            var calculatedCrc = CyclicRedundancyCheck.Crc16(binaryReader.BaseStream, 30);
            binaryReader.RestorePosition();
            if (calculatedCrc != crc) {
                throw new ArgumentException("Wrong CRC.");
            }
        }

        /// <summary>
        /// Saves the specified binary writer.
        /// </summary>
        /// <param name="binaryWriter">The binary writer.</param>
        protected override void Save(BinaryWriter binaryWriter)
        {
            // The 36 leading bytes are written as zeros and are not included in the CRC.
            binaryWriter.Write(new byte[36]);
            binaryWriter.Write((byte) ControllerId);
            // Null optional fields are written as 0, so a version 0 or 1 structure saves with
            // zeros in those fields.
            binaryWriter.Write(FirmwareBranch ?? 0);
            binaryWriter.Write(ApplicationType);
            binaryWriter.Write(HardwareType);
            binaryWriter.Write(SerialNumber);
            binaryWriter.Write(HardwareVersion);
            binaryWriter.Write(HardwareName.PadRight(15, '\0'), Encoding.ASCII);
            binaryWriter.Write(HeatingFoilResistance);
            binaryWriter.Write(HardwareFeatures);
            binaryWriter.Write(UsbProductId ?? 0);
            binaryWriter.Write(Version);

            // This mirrors Load: the CRC covers the 30 bytes after the 36-byte prefix and is
            // appended at the end.
            binaryWriter.SaveAndSetPosition(binaryWriter.Position - 30);
            var crc = CyclicRedundancyCheck.Crc16(binaryWriter.BaseStream, 30);
            binaryWriter.RestorePosition();
            binaryWriter.Write(crc);
        }
    }
}
