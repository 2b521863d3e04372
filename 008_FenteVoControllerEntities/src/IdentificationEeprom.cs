using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents the identification stored in the controller EEPROM.
    /// </summary>
    public class IdentificationEeprom
    {
        /// <summary>
        /// Gets the additional features.
        /// </summary>
        public IdentificationAdditionals Additionals { get; private set; }

        /// <summary>
        /// Gets the communication interfaces.
        /// </summary>
        public IdentificationCommunications Communications { get; private set; }

        /// <summary>
        /// Gets the hardware version.
        /// </summary>
        public IdentificationHardwareVersion HardwareVersion { get; private set; }

        /// <summary>
        /// Gets the inputs.
        /// </summary>
        public IdentificationInputs Inputs { get; private set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the other features.
        /// </summary>
        public IdentificationOthers Others { get; private set; }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        public IdentificationOutputs Outputs { get; private set; }

        /// <summary>
        /// Gets the serial number.
        /// </summary>
        public uint SerialNumber { get; private set; }

        /// <summary>
        /// Gets the version of the identification structure.
        /// </summary>
        public byte Version { get; private set; }

        /// <summary>
        /// Loads identification data from binary reader.
        /// </summary>
        /// <param name="binaryReader">The binary reader.</param>
        /// <exception cref="System.ArgumentException">Wrong CRC.</exception>
        public void Load(BinaryReader binaryReader)
        {
            // The block has a fixed size of 32 bytes: 30 bytes of data followed by a 2-byte CRC.
            // Fields must keep this order and these sizes to match Save.
            Inputs = new IdentificationInputs(binaryReader.ReadByte());
            Outputs = new IdentificationOutputs(binaryReader.ReadByte());
            Communications = new IdentificationCommunications(binaryReader.ReadByte());
            Others = new IdentificationOthers(binaryReader.ReadByte());
            // The serial number is stored with its bytes swapped relative to the reader's byte
            // order.
            SerialNumber = BitsOperator.SwapBytes(binaryReader.ReadUInt32());
            HardwareVersion = new IdentificationHardwareVersion(binaryReader.ReadUInt16());
            Name = binaryReader.ReadStringNullTerminated(14, Encoding.ASCII);
            Additionals = new IdentificationAdditionals(binaryReader.ReadByte());
            // Four reserved bytes are skipped on read and written as zeros on save.
            binaryReader.ReadBytes(4, false);
            Version = binaryReader.ReadByte();

            var crc = binaryReader.ReadUInt16();
            // The CRC covers the 30 bytes before it. The reader steps back over those 30 bytes and
            // the 2-byte CRC to the block start, then returns to just after the CRC.
            binaryReader.SaveAndSetPosition(binaryReader.Position - 32);
            var calculatedCrc = CyclicRedundancyCheck.Crc16(binaryReader.BaseStream, 30);
            binaryReader.RestorePosition();
            if (calculatedCrc != crc) {
                throw new System.ArgumentException("Wrong CRC.");
            }
        }

        /// <summary>
        /// Saves identification data into binary writer.
        /// </summary>
        /// <param name="binaryWriter">The binary writer.</param>
        public void Save(BinaryWriter binaryWriter)
        {
            binaryWriter.Write(Inputs.Raw);
            binaryWriter.Write(Outputs.Raw);
            binaryWriter.Write(Communications.Raw);
            binaryWriter.Write(Others.Raw);
            binaryWriter.Write(BitsOperator.SwapBytes(SerialNumber));
            binaryWriter.Write(HardwareVersion.Raw);
            // The name is padded to 14 bytes; a longer name would shift the following fields and
            // the CRC.
            binaryWriter.Write(Name.PadRight(14, '\0'), Encoding.ASCII);
            binaryWriter.Write(Additionals.Raw);
            binaryWriter.Write(new byte[4]);
            binaryWriter.Write(Version);

            // Only the 30 data bytes written so far are hashed, and then the CRC is appended after
            // them.
            binaryWriter.SaveAndSetPosition(binaryWriter.Position - 30);
            var crc = CyclicRedundancyCheck.Crc16(binaryWriter.BaseStream, 30);
            binaryWriter.RestorePosition();
            binaryWriter.Write(crc);
        }

        /// <summary>
        /// Saves the identification data to an array of bytes.
        /// </summary>
        /// <returns>The identification data.</returns>
        public byte[] ToArray()
        {
            var memoryStream = new System.IO.MemoryStream();
            using (var binaryWriter = new BinaryWriter(memoryStream, true)) {
                Save(binaryWriter);

                return memoryStream.ToArray();
            }
        }
    }
}
