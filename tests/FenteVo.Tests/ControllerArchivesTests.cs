/*
 * Round-trips a fully populated memory archive through MemoryArchiveBinarySerializer, by file and
 * by stream, and checks that re-serializing loaded bytes reproduces them exactly. NewArchive
 * builds the same archive on every call, and Serialize always uses the same program
 * identification, so outputs can be compared byte for byte. One test splices an extra data-block
 * section onto the end of the bytes and re-signs them, showing that an unrecognised block survives
 * a round trip. Another shows that a changed byte is refused as a CRC error, and that a newer
 * archive version is refused once its CRC is made valid again.
 */
using System;
using System.IO;
using System.Linq;
using FenteVo.Controller.Archives;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using Xunit;

namespace FenteVo.Tests
{
    public class ControllerArchivesTests
    {
        /// <summary>
        /// Each call builds a fresh archive in which every field the round-trip test compares is
        /// set, so a second call can serve as the expected value; AlarmList[0] is set to 0x12 so
        /// the list differs from the standard empty one.
        /// </summary>
        private static MemoryArchive NewArchive()
        {
            var archive = new MemoryArchive
            {
                Controller = ControllerType.IL3,
                ConfigurationTable = new byte[] { 1, 2, 3, 4, 5 },
                IdentificationChip = Enumerable.Range(0, 68).Select(i => (byte)i).ToArray(),
                TextNote = "after service",
                IdString = "Genset 1",
                SerialNumber = 123456,
            };
            archive.AlarmList = AlarmListHelper.GetStandardEmptyAlarmList(AlarmListType.Standard);
            archive.AlarmList[0] = 0x12;
            archive.SetpointsData.Add(new SetpointData(CommunicationObject.SelectedLanguageIndex, new byte[] { 3 }));
            archive.ValuesData.Add(new ValueData(CommunicationObject.SelectedLanguageIdentification, new byte[] { 9, 8, 7, 6 }, new byte[] { 1 }));
            archive.History.IsClientRequest = true;
            archive.History.Columns.Add(new BinaryHistoryColumn(8202));
            archive.History.Data = new byte[] { 0xAA, 0xBB };
            return archive;
        }

        /// <summary>
        /// Serializes into memory with the same program identification the file test saves with, so
        /// bytes from Save and from this method can be compared directly.
        /// </summary>
        private static byte[] Serialize(MemoryArchive archive)
        {
            var stream = new MemoryStream();
            new MemoryArchiveBinarySerializer().Serialize(stream, archive, new ProgramIdentification(ProgramCode.InteliMonitor, new ApplicationVersion(3, 1, 2)));
            return stream.ToArray();
        }

        [Fact]
        public void ArchiveSavedToAFileLoadsBackTheSame()
        {
            // GetTempFileName creates an empty file; Save writes over it, and the finally block
            // deletes it even when an assertion fails.
            var file = Path.GetTempFileName();
            try
            {
                var serializer = new MemoryArchiveBinarySerializer();
                serializer.Save(file, NewArchive(), new ProgramIdentification(ProgramCode.InteliMonitor, new ApplicationVersion(3, 1, 2)));
                var loaded = serializer.Load(file);

                Assert.Equal(ControllerType.IL3, loaded.Controller);
                Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, loaded.ConfigurationTable);
                Assert.Equal(NewArchive().IdentificationChip, loaded.IdentificationChip);
                Assert.Equal(NewArchive().AlarmList, loaded.AlarmList);
                Assert.Equal("after service", loaded.TextNote);
                Assert.Equal("Genset 1", loaded.IdString);
                Assert.Equal(new byte[] { 3 }, loaded.SetpointsData.Find(CommunicationObject.SelectedLanguageIndex).Storage);
                var value = loaded.ValuesData.Find(CommunicationObject.SelectedLanguageIdentification);
                Assert.Equal(new byte[] { 9, 8, 7, 6 }, value.Storage);
                Assert.Equal(new byte[] { 1 }, value.StateStorage);
                Assert.True(loaded.History.IsClientRequest);
                Assert.Equal(8202, loaded.History.Columns.Single().CommunicationObject);
                Assert.Equal(new byte[] { 0xAA, 0xBB }, loaded.History.Data);
                Assert.Equal(ProgramCode.InteliMonitor, loaded.ProgramIdentification.Code);

                // The same bytes through Serialize and Deserialize on a stream.
                var bytes = File.ReadAllBytes(file);
                Assert.Equal(bytes, Serialize(new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(bytes))));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void UnknownDataBlockIsKeptAndWrittenBack()
        {
            var bytes = Serialize(NewArchive());
            // The data-block section is last; its offset is the header's last field.
            var dataBlocksFieldOffset = 279 + CommunicationObjectSize.GetEcuAlarmListSize(EcuAlarmListFormat.SingleEcu);
            // Reads the 32-bit section offset stored in that field; everything from start onward
            // is the archive's own data-block section.
            var start = (int)BitConverter.ToUInt32(bytes, dataBlocksFieldOffset);
            // Eight 32-bit words (32 bytes) followed by the bytes 7, 8, 9; the words start + 16
            // and start + 32 are positions inside this new section, and start + 32 is exactly
            // where 7, 8, 9 land.
            var section = new[] { 0u, 16u, (uint)start + 16, 1u, 0u, 99u, (uint)start + 32, 3u }.SelectMany(BitConverter.GetBytes).Concat(new byte[] { 7, 8, 9 });
            // Drops the archive's own data-block section and puts the built one in its place.
            var withUnknown = bytes.Take(start).Concat(section).ToArray();
            // Re-signs the bytes with CRC16 over everything after the first two bytes, stored at
            // the start, so Deserialize accepts the changed archive.
            BitConverter.GetBytes(CyclicRedundancyCheck.Crc16(withUnknown, 2, withUnknown.Length - 2)).CopyTo(withUnknown, 0);

            var again = Serialize(new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(withUnknown)));

            // The block the serializer does not recognise comes back unchanged as the last three
            // bytes, and the next line shows a second round trip is byte-for-byte stable.
            Assert.Equal(new byte[] { 7, 8, 9 }, again.Skip(again.Length - 3));
            Assert.Equal(again, Serialize(new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(again))));
        }

        [Fact]
        public void DamagedOrNewerArchiveIsRefused()
        {
            var damaged = Serialize(NewArchive());
            // Flips one byte inside the CRC-covered range without re-signing, so the result must
            // be InvalidCrc.
            damaged[40] ^= 0xFF;
            var crcError = Assert.Throws<ArchiveException>(() => new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(damaged)));
            Assert.Equal(ArchiveError.InvalidCrc, crcError.ArchiveError);

            var newer = Serialize(NewArchive());
            newer[7] = 1; // archive version
            // The CRC is recomputed after the version change, so the CRC check passes and the
            // version check is the one that throws.
            BitConverter.GetBytes(CyclicRedundancyCheck.Crc16(newer, 2, newer.Length - 2)).CopyTo(newer, 0);
            var versionError = Assert.Throws<ArchiveException>(() => new MemoryArchiveBinarySerializer().Deserialize(new MemoryStream(newer)));
            Assert.Equal(ArchiveError.InvalidArchiveVersion, versionError.ArchiveError);
        }
    }
}
