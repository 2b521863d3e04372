/*
 * Holds one peripheral module record in two layouts chosen by version. Version 0 is four bytes:
 * software version, hardware version, module type and address, one byte each. Version 1 widens the
 * software version to four bytes and ends with one extra byte, eight in all, matching the sizes
 * PeripheryList.CheckDataLength expects. A version number of 0 is read as null and null is written
 * back as 0, so a zero version survives a round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;

using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities
{
    [Serializable]
    public class Periphery
    {
        /// <summary>
        /// Versions above this throw ArgumentOutOfRangeException in both Load and Save.
        /// </summary>
        private const Int32 LastSupportedVersion = 1;

        public ApplicationVersion SoftwareVersion { get; private set; }

        public ApplicationVersion HardwareVersion { get; private set; }

        public byte ModuleType { get; private set; }

        public String ModuleName { get; private set; }

        public byte ModuleAddress { get; private set; }

        public static Periphery Load(System.IO.BinaryReader binaryReader, Int32 version, Dictionary<byte, string> moduleNames)
        {
            if (version > LastSupportedVersion)
            {
                throw new ArgumentOutOfRangeException(nameof(version));
            }

            Periphery periphery = new Periphery
            {
                SoftwareVersion = version == 0 ? GetVersion(binaryReader.ReadByte()) : GetVersion(binaryReader.ReadUInt32()),
                HardwareVersion = GetVersion(binaryReader.ReadByte()),
                ModuleType = binaryReader.ReadByte(),
                ModuleAddress = binaryReader.ReadByte()
            };

            String moduleName;
            // ModuleName comes only from the lookup table, falling back to "N/A" for an unknown
            // type, and Save never writes it.
            periphery.ModuleName = moduleNames.TryGetValue(periphery.ModuleType, out moduleName) ? moduleName : "N/A";

            if (version == 1)
            {
                // Skip unknown byte:
                binaryReader.ReadByte();
            }

            return periphery;
        }

        public void Save(FenteVo.Cooperation.IO.BinaryWriter binaryWriter, Int32 version)
        {
            if (version > LastSupportedVersion)
            {
                throw new ArgumentOutOfRangeException(nameof(version));
            }

            if (version == 0)
            {
                binaryWriter.Write(GetByte(SoftwareVersion));
            }
            else
            {
                binaryWriter.Write(GetUint(SoftwareVersion));
            }

            binaryWriter.Write(GetByte(HardwareVersion));
            binaryWriter.Write(ModuleType);
            binaryWriter.Write(ModuleAddress);

            if (version == 1)
            {
                // Writes the extra byte of version 1 as zero, whatever value Load skipped, so the
                // eight-byte record length is kept.
                binaryWriter.Write(new Byte[1]);
            }
        }

        private static ApplicationVersion GetVersion(UInt32 version)
        {
            return version != 0 ? new ApplicationVersion(version) : null;
        }

        private static ApplicationVersion GetVersion(Byte version)
        {
            return version != 0 ? new ApplicationVersion(version) : null;
        }

        /// <summary>
        /// Converts back to the widths Load reads, with null mapped to 0.
        /// </summary>
        private static UInt32 GetUint(ApplicationVersion version)
        {
            return version?.ToUint() ?? 0;
        }

        private static Byte GetByte(ApplicationVersion version)
        {
            return version?.ToByte() ?? 0;
        }
    }
}
