using System;
using System.Collections.Generic;
using System.IO;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;

namespace FenteVo.Communication.Core.Programming
{
    /// <summary>
    /// Represents structure of the encrypted firmware (binary format with checksum).
    /// </summary>
    public class EncryptedFirmware : ProgrammingDataBlock
    {
        /// <summary>
        /// Gets the checksum.
        /// </summary>
        /// <value>
        /// The checksum.
        /// </value>
        public uint Checksum { get; private set; }

        /// <summary>
        /// Gets the firmware identification.
        /// </summary>
        /// <value>
        /// The firmware identification.
        /// </value>
        public uint FirmwareIdentification { get; private set; }

        /// <summary>
        /// Gets the sectors map.
        /// </summary>
        /// <value>
        /// The sectors map.
        /// </value>
        public byte[] SectorsMap { get; private set; }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <value>
        /// The version.
        /// </value>
        public byte Version { get; private set; }

        /// <summary>
        /// Loads data.
        /// </summary>
        /// <param name="firmware">The data to be loaded.</param>
        public override void Load(byte[] firmware)
        {
            // Layout: version, CRC32, map size, device id, firmware id, checksum, sectors map,
            // firmware length, firmware.
            using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(firmware), true))
            {
                Version = binaryReader.ReadByte();
                if (Version != 0)
                {
                    throw new NotSupportedException("This format version isn't supported.");
                }

                // Read parameters
                uint crc32 = binaryReader.ReadUInt32();
                byte sectorsMapSize = binaryReader.ReadByte();
                DeviceIdentification = binaryReader.ReadByte();
                FirmwareIdentification = binaryReader.ReadUInt32();
                Checksum = binaryReader.ReadUInt32();
                SectorsMap = binaryReader.ReadBytes(sectorsMapSize, false);

                // Read file
                uint firmwareLength = binaryReader.ReadUInt32();
                // The CRC covers every field after the CRC itself, in file order; the version byte
                // is not included.
                Firmware = binaryReader.ReadBytes(firmwareLength);

                // Update Crc
                uint calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(new[] { sectorsMapSize }, 1, 0);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(new[] { DeviceIdentification }, 1, calculatedCrc);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(BitConverter.GetBytes(FirmwareIdentification), 4, calculatedCrc);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(BitConverter.GetBytes(Checksum), 4, calculatedCrc);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(SectorsMap, (uint)SectorsMap.Length, calculatedCrc);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(BitConverter.GetBytes(firmwareLength), 4, calculatedCrc);
                calculatedCrc = CyclicRedundancyCheck.UpdateCRC32(Firmware, (uint)Firmware.Length, calculatedCrc);

                if (calculatedCrc != crc32)
                {
                    throw new ArgumentException("The data is invalid (CRC).");
                }
            }
        }

        /// <summary>
        /// Writes data to a destination.
        /// </summary>
        /// <param name="destination">The destination for the data.</param>
        public override void WriteIdentificationTo(List<byte> destination)
        {
            // Same fields and order as in the file header, minus the version and CRC.
            destination.Add(DeviceIdentification);
            destination.AddRange(BitConverter.GetBytes(FirmwareIdentification));
            destination.AddRange(BitConverter.GetBytes(Checksum));
            destination.AddRange(SectorsMap);
        }
    }
}
