/*
 * Writes and reads the binary archive. The archive is a fixed header of counts, sizes and 32-bit
 * absolute offsets, followed by the configuration table, setpoint records, value records, history,
 * connected-module bytes and a chain of data blocks. Serialize writes zero placeholders for each
 * offset, writes the sections, then seeks back to fill in the real offsets and the total length.
 * Last, it stores a CRC-16 over everything after the first two bytes. Deserialize checks that CRC,
 * reads the header fields in the same order and then seeks to each offset. Data too large for a
 * fixed header slot travels in data blocks, which take precedence when read back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Archives.DataBlocks;
using FenteVo.Controller.Common;
using FenteVo.GlobalShared;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Archives
{
    public class MemoryArchiveBinarySerializer : MemoryArchiveSerializer
    {
        /// <summary>
        /// Archive format version written into the header; Deserialize rejects any higher version
        /// with InvalidArchiveVersion.
        /// </summary>
        private const int LastSupportedVersion = 0;
        /// <summary>
        /// Header length from which an archive is treated as having a data-block section; it is
        /// compared with the configuration-table offset because the table is written directly after
        /// the header.
        /// </summary>
        private const uint DataBlocksSupportedHeaderSize = 340u;

        public override void Serialize(Stream stream, MemoryArchive memoryArchive, ProgramIdentification programIdentification)
        {
            // The version and program identification are recorded on the caller's archive itself,
            // so the object reflects what was written.
            memoryArchive.Version = LastSupportedVersion;
            memoryArchive.ProgramIdentification = programIdentification;
            using (BinaryWriter binaryWriter = new BinaryWriter(stream, true))
            {
                // The CRC occupies the first two bytes of the record, and its value can only be
                // written once every other byte, including the back-patched offsets, is in place.
                long crcFieldPosition = stream.Position;

                // Produces exactly 68 bytes. Null gives 68 bytes of 0xFF, a 40-byte chip is copied
                // into the front of an 0xFF-filled buffer, and any other length throws
                // ArgumentException. Deserialize turns an all-0xFF chip back into null, so a
                // 40-byte chip reads back as 68 bytes.
                IEnumerable<byte> GetIdentificationChip()
                {
                    if (memoryArchive.IdentificationChip == null)
                    {
                        return Enumerable.Repeat((byte)0xFF, 68);
                    }

                    switch (memoryArchive.IdentificationChip.Length)
                    {
                        // Already correct size
                        case 68:
                            return memoryArchive.IdentificationChip;

                        // Old version from archive
                        case 40:
                            byte[] data = Enumerable.Repeat((byte)0xFF, 68).ToArray();
                            Buffer.BlockCopy(memoryArchive.IdentificationChip, 0, data, 0, memoryArchive.IdentificationChip.Length);
                            return data;

                        default:
                            throw new ArgumentException("Wrong size of memoryArchive.IdentificationChip");
                    }
                }

                binaryWriter.Write((ushort)0);
                long totalLengthFieldPosition = stream.Position;
                // Placeholder for the total length; every field whose position is remembered here
                // stays zero until the back-patching after all sections are written.
                binaryWriter.Write((uint)0);
                binaryWriter.Write((byte)memoryArchive.Controller);
                binaryWriter.Write(memoryArchive.Version);
                binaryWriter.Write((uint)memoryArchive.ConfigurationTable.Length);
                long configurationTableFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                // Counts are stored as 16-bit values, so more than 65535 entries are rejected
                // before the cast.
                if (memoryArchive.SetpointsData.Count > ushort.MaxValue)
                {
                    throw new InvalidOperationException("Too many setpoints");
                }

                binaryWriter.Write((ushort)memoryArchive.SetpointsData.Count);
                long setpointListFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                if (memoryArchive.ValuesData.Count > ushort.MaxValue)
                {
                    throw new InvalidOperationException("Too many values");
                }

                binaryWriter.Write((ushort)memoryArchive.ValuesData.Count);
                long valueListFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                // A null serial number is written as the default 12345678; Deserialize always
                // reads a number back, so null does not survive a round trip.
                binaryWriter.Write(memoryArchive.SerialNumber ?? 12345678);
                binaryWriter.Write(AlarmListHelper.GetStandardAlarmListOrEmpty(memoryArchive.AlarmList));
                // BinaryHistory.Size counts the 2-byte header, 2 bytes per column and the data,
                // which matches what History.Save writes later.
                binaryWriter.Write(memoryArchive.History.Size);
                // This placeholder later receives the history offset.
                long notesFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                binaryWriter.Write(memoryArchive.SelectedLanguageIdx);
                // The diagnostic-code length decides where the codes go. A single-ECU sized array
                // is written inline. Null or any other length leaves the inline slot filled with
                // 0xFF, and for the multi-ECU format the codes move into an ECU alarm list data
                // block.
                EcuAlarmListFormat? format = memoryArchive.DiagnosticCodes == null ?
                    (EcuAlarmListFormat?)null :
                    CommunicationObjectSize.GetEcuAlarmListFormat(memoryArchive.DiagnosticCodes.Length);
                binaryWriter.Write((format == EcuAlarmListFormat.SingleEcu) ?
                                   memoryArchive.DiagnosticCodes :
                                   Enumerable.Repeat((byte)0xFF, CommunicationObjectSize.GetEcuAlarmListSize(EcuAlarmListFormat.SingleEcu)));
                // The ID string takes a length byte plus a 32-byte area padded with zero bytes;
                // longer strings are rejected rather than truncated.
                if (memoryArchive.IdString.Length > 32)
                {
                    throw new InvalidOperationException("ID string is too long");
                }

                binaryWriter.Write((byte)memoryArchive.IdString.Length);
                binaryWriter.Write(memoryArchive.IdString, Encoding.ASCII);
                binaryWriter.Write(new byte[32 - memoryArchive.IdString.Length]);
                // These are collected now but written after the fixed sections.
                DataBlockCollection dataBlocks = new DataBlockCollection
                {
                    AlarmList = memoryArchive.AlarmList,
                    TextNote = memoryArchive.TextNote,
                    UncommonObjectsData = memoryArchive.UncommonObjectsData,
                    Logs = memoryArchive.Logs,
                };

                if (format == EcuAlarmListFormat.MultipleEcu)
                {
                    dataBlocks.ECUAlarmList = memoryArchive.DiagnosticCodes;
                }

                // Unrecognised blocks from an earlier load are written back so they survive a
                // load-save cycle.
                dataBlocks.AddRange(memoryArchive.UnsupportedDataBlocks);
                // Serialize program identification
                try
                {
                    // Packs the identification into 16 bits when it fits. On OverflowException the
                    // slot gets 0xFFFF, which reads back as no identification, and the full value
                    // is carried in a ProgramIdentification data block instead.
                    binaryWriter.Write(SerializeProgramIdentification(memoryArchive.ProgramIdentification));
                }
                catch (OverflowException)
                {
                    binaryWriter.Write(ushort.MaxValue);
                    dataBlocks.ProgramIdentification = memoryArchive.ProgramIdentification;
                }

                // A flag byte and a 96-byte slot hold the unified alarm list; Deserialize uses
                // this slot instead of the 32-byte one when the flag is non-zero and no data block
                // supplies the list.
                binaryWriter.Write(Convert.ToByte(AlarmListHelper.GetStandardAlarmListType(memoryArchive.AlarmList) == AlarmListType.StandardUnified));
                binaryWriter.Write(AlarmListHelper.GetStandardAlarmListOrEmpty(memoryArchive.AlarmList, AlarmListType.StandardUnified));
                binaryWriter.Write(GetIdentificationChip());
                // Missing connected modules are treated as an empty array, and the size must fit
                // the 16-bit length field.
                byte[] connectedModules = memoryArchive.ConnectedModules ?? new byte[0];
                if (connectedModules.Length > ushort.MaxValue)
                {
                    throw new InvalidCastException("Connected modules too long");
                }

                binaryWriter.Write((ushort)connectedModules.Length);
                long connectedModulesFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                long notesListFieldPosition = stream.Position;
                binaryWriter.Write((uint)0);
                binaryWriter.Write(new byte[9]);
                // Sections follow the header in a fixed order, and each start position is
                // remembered for back-patching.
                long configurationTableStart = stream.Position;
                stream.Write(memoryArchive.ConfigurationTable, 0, memoryArchive.ConfigurationTable.Length);
                long setpointListStart = stream.Position;
                // Sorting by communication-object number reorders the caller's collections in
                // place before they are written.
                memoryArchive.SetpointsData.Sort();
                memoryArchive.SetpointsData.Save(stream);
                long valueListStart = stream.Position;
                memoryArchive.ValuesData.Sort();
                memoryArchive.ValuesData.Save(stream);
                long historyStart = stream.Position;
                memoryArchive.History.Save(stream);
                long connectedModulesStart = stream.Position;
                binaryWriter.Write(connectedModules);
                long dataBlocksStart = stream.Position;
                dataBlocks.Save(stream);
                // Every offset and the total length are 32-bit fields, so a stream longer than
                // uint.MaxValue cannot be described.
                if (stream.Position > uint.MaxValue)
                {
                    throw new InvalidOperationException("Too long archive.");
                }

                uint totalLength = (uint)stream.Position;
                // Each remembered placeholder is overwritten with the position it stands for; if
                // the configuration table began at byte 340, the field at
                // configurationTableFieldPosition now holds 340.
                stream.Seek(totalLengthFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write(totalLength);
                stream.Seek(configurationTableFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)configurationTableStart);
                stream.Seek(setpointListFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)setpointListStart);
                stream.Seek(valueListFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)valueListStart);
                stream.Seek(notesFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)historyStart);
                stream.Seek(connectedModulesFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)connectedModulesStart);
                stream.Seek(notesListFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write((uint)dataBlocksStart);
                //Calculating CRC
                stream.Position = 2; // Skip area for CRC
                // The checksum covers everything from byte 2 on, so it includes the back-patched
                // offsets as well as every section.
                ushort crc = CyclicRedundancyCheck.Crc16(stream);
                stream.Seek(crcFieldPosition, SeekOrigin.Begin);
                binaryWriter.Write(crc);
                // Leaves the stream rewound to its start.
                stream.Position = 0;
            }

        }

        public override void Deserialize(Stream stream, MemoryArchive memoryArchive)
        {
            using (BinaryReader binaryReader = new BinaryReader(stream, true))
            {
                // Compares the stored CRC with a CRC-16 computed over the rest of the stream,
                // mirroring Serialize; a mismatch throws InvalidCrc before any field is used.
                ushort crcFieldValue = binaryReader.ReadUInt16();
                if (CyclicRedundancyCheck.Crc16(stream) != crcFieldValue)
                    throw new ArchiveException(ArchiveError.InvalidCrc);
                // The total length is read only to move past it.
                binaryReader.ReadUInt32();
                memoryArchive.Controller = (ControllerType)binaryReader.ReadByte();
                memoryArchive.Version = binaryReader.ReadByte();
                if (memoryArchive.Version > LastSupportedVersion)
                    throw new ArchiveException(ArchiveError.InvalidArchiveVersion, $"Unsupported archive version: {memoryArchive.Version}");
                // The header has no tags, so these reads must follow the exact field order that
                // Serialize writes.
                uint configurationTableSize = binaryReader.ReadUInt32();
                uint configurationTableFieldValue = binaryReader.ReadUInt32();
                ushort setpointCount = binaryReader.ReadUInt16();
                uint setpointListFieldValue = binaryReader.ReadUInt32();
                ushort valueCount = binaryReader.ReadUInt16();
                uint valueListFieldValue = binaryReader.ReadUInt32();
                memoryArchive.SerialNumber = binaryReader.ReadUInt32();
                byte[] alarmList = binaryReader.ReadBytes(32);
                uint historySize = binaryReader.ReadUInt32();
                uint historyFieldValue = binaryReader.ReadUInt32();
                memoryArchive.SelectedLanguageIdx = binaryReader.ReadByte();
                memoryArchive.DiagnosticCodes = binaryReader.ReadBytes(CommunicationObjectSize.GetEcuAlarmListSize(EcuAlarmListFormat.SingleEcu));
                // An all-0xFF slot is the marker Serialize writes when there are no single-ECU
                // codes, so it becomes null; an ECU alarm list data block may still replace it
                // below.
                if (memoryArchive.DiagnosticCodes.All(b => b == 0xFF))
                {
                    memoryArchive.DiagnosticCodes = null;
                }

                byte idStringSize = binaryReader.ReadByte();
                // Reads the whole 32-byte area and keeps only the first idStringSize characters,
                // dropping the padding.
                memoryArchive.IdString = binaryReader.ReadString(32, Encoding.ASCII).Substring(0, idStringSize);
                // 0xFFFF yields null here; a ProgramIdentification data block, if present,
                // overrides this value later.
                memoryArchive.ProgramIdentification = DeserializeProgramIdentification(binaryReader.ReadUInt16());
                bool isExtendedAlarmList = binaryReader.ReadByte() > 0;
                byte[] extendedAlarmList = binaryReader.ReadBytes(96);
                memoryArchive.IdentificationChip = binaryReader.ReadBytes(68);
                if (memoryArchive.IdentificationChip.All(b => b == 0xFF))
                {
                    memoryArchive.IdentificationChip = null;
                }

                ushort connectedModulesSize = binaryReader.ReadUInt16();
                uint connectedModulesFieldValue = binaryReader.ReadUInt32();
                uint dataBlocksFieldValue = binaryReader.ReadUInt32();
                // The configuration table and history are range-checked before being read, because
                // their sizes come straight from the header.
                CheckRange(stream, configurationTableFieldValue, configurationTableSize);
                stream.Position = configurationTableFieldValue;
                memoryArchive.ConfigurationTable = binaryReader.ReadBytes(configurationTableSize);
                stream.Position = setpointListFieldValue;
                memoryArchive.SetpointsData.Load(stream, setpointCount);
                stream.Position = valueListFieldValue;
                memoryArchive.ValuesData.Load(stream, valueCount);
                CheckRange(stream, historyFieldValue, historySize);
                stream.Position = historyFieldValue;
                // History.Load returns at once for a zero size.
                memoryArchive.History.Load(stream, historySize);
                stream.Position = connectedModulesFieldValue;
                memoryArchive.ConnectedModules = binaryReader.ReadBytes(connectedModulesSize);
                // The configuration table starts right after the header, so its offset gives the
                // header length; only headers of at least 340 bytes are read as holding a
                // data-block offset.
                if (configurationTableFieldValue >= DataBlocksSupportedHeaderSize)
                {
                    stream.Position = dataBlocksFieldValue;
                    DataBlockCollection dataBlokcs = new DataBlockCollection();
                    dataBlokcs.Load(stream);
                    // AlarmList and Logs are assigned even when no such block exists, so they may
                    // become null; the other fields keep their header values unless a block
                    // supplies one.
                    memoryArchive.AlarmList = dataBlokcs.AlarmList;
                    memoryArchive.ProgramIdentification = dataBlokcs.ProgramIdentification ?? memoryArchive.ProgramIdentification;
                    memoryArchive.TextNote = dataBlokcs.TextNote ?? memoryArchive.TextNote;
                    if (dataBlokcs.UncommonObjectsData != null)
                    {
                        memoryArchive.UncommonObjectsData.Clear();
                        memoryArchive.UncommonObjectsData.AddRange(dataBlokcs.UncommonObjectsData);
                    }

                    if (dataBlokcs.ECUAlarmList != null)
                    {
                        memoryArchive.DiagnosticCodes = dataBlokcs.ECUAlarmList;
                    }

                    memoryArchive.Logs = dataBlokcs.Logs;
                    memoryArchive.UnsupportedDataBlocks.Clear();
                    memoryArchive.UnsupportedDataBlocks.AddRange(dataBlokcs.OfType<UnsupportedDataBlock>());
                }

                // Without an AlarmList data block, the list comes from the header: the 96-byte
                // unified slot when its flag is set, otherwise the 32-byte standard slot.
                if (memoryArchive.AlarmList == null)
                {
                    memoryArchive.AlarmList = isExtendedAlarmList ? extendedAlarmList : alarmList;
                }
            }
        }

        /// <summary>
        /// Compares size with the bytes left after offset instead of adding the two, so the check
        /// cannot overflow; in a 1000-byte stream, offset 900 with size 200 fails because only 100
        /// bytes remain.
        /// </summary>
        private static void CheckRange(Stream stream, uint offset, uint size)
        {
            if (offset > stream.Length || size > stream.Length - offset)
            {
                throw new InvalidDataException("Archive section exceeds the archive length.");
            }
        }

        /// <summary>
        /// Packs the code into bits 0–3, patch into 4–7, minor into 8–11 and major into 12–15; code
        /// 3 with version 2.1.5 gives 0x2153. Null gives 0xFFFF, the marker for no identification.
        /// Capping the code at 14 keeps any valid packing away from 0xFFFF. Fields above 15 or a
        /// build number throw OverflowException, which Serialize catches.
        /// </summary>
        private ushort SerializeProgramIdentification(ProgramIdentification programIdentification)
        {
            if (programIdentification == null)
            {
                return ushort.MaxValue;
            }

            if ((int)programIdentification.Code > 14
                || programIdentification.Version.Major > 15
                || programIdentification.Version.Minor > 15
                || programIdentification.Version.Patch > 15
                || programIdentification.Version.HasBuild)
            {
                throw new OverflowException();
            }

            return ((ushort)(byte)programIdentification.Code)
                    .SetBits((ushort)programIdentification.Version.Major, 12, 4)
                    .SetBits((ushort)programIdentification.Version.Minor, 8, 4)
                    .SetBits((ushort)programIdentification.Version.Patch, 4, 4);
        }

        /// <summary>
        /// Reverses the packing: 0x2153 gives code 3 with version 2.1.5, and 0xFFFF gives null.
        /// </summary>
        private ProgramIdentification DeserializeProgramIdentification(ushort data)
        {
            if (data == ushort.MaxValue)
            {
                return null;
            }

            return new ProgramIdentification(
                (ProgramCode)BitsOperator.GetByte(data, 0, 4),
                new ApplicationVersion(
                    BitsOperator.GetByte(data, 12, 4),
                    BitsOperator.GetByte(data, 8, 4),
                    BitsOperator.GetByte(data, 4, 4)));
        }
    }
}
