using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using Xunit;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Tests
{
    public class CooperationIOTests
    {
        [Fact]
        public void BinaryWriterAndReaderRoundTripFixedFieldsAndJumps()
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream, true))
            {
                writer.Write((uint)0); // place of an offset filled in below
                writer.Write("ID", Encoding.ASCII, 6);
                writer.Write(new List<byte> { 1, 2, 3 });
                writer.Write("abc", Encoding.ASCII);
                writer.SaveAndSetPosition(0);
                writer.Write((uint)13);
                writer.RestorePosition();
                writer.Write("line1\r\nline2", Encoding.ASCII);
            }

            stream.Position = 0;
            using (var reader = new BinaryReader(stream, true))
            {
                uint offset = reader.ReadUInt32();
                Assert.Equal("ID", reader.ReadStringNullTerminated(6, Encoding.ASCII));
                Assert.Equal(new byte[] { 3, 2, 1 }, reader.ReadBytes(3, true));
                reader.SaveAndSetPosition(offset);
                Assert.Equal("abc", reader.ReadString(3, Encoding.ASCII));
                reader.RestorePosition();
                Assert.Equal(13, reader.Position);
                Assert.Equal(Encoding.ASCII.GetBytes("abc"), reader.ReadBytes(3u));
                Assert.Equal("line1", reader.ReadLine(Encoding.ASCII, false));
                Assert.Equal("line2", reader.ReadLine(Encoding.ASCII, false));
                Assert.Null(reader.ReadLine(Encoding.ASCII, false));
                Assert.Throws<EndOfStreamException>(() => reader.ReadString(1, Encoding.ASCII));
            }
        }

        [Fact]
        public void BitsOperatorReadsAndWritesBitFields()
        {
            ushort word = 0x8123;
            Assert.True(word.GetBit(15));
            Assert.False(BitsOperator.GetBit(word, 14));
            Assert.Equal(0x123, word.GetUInt16(0, 10));
            Assert.Equal(0x12, BitsOperator.GetByte(0x12345678u, 24, 8));
            Assert.Equal(0xABCDu, 0xABCD0000_00000000UL.GetUInt32(48, 16));

            // Setting a field keeps the bits around it and cuts the value to the field's width.
            Assert.Equal(0xF3Fu, 0xFFFu.SetBits(0x33, 4, 4));
            Assert.Equal((ushort)0x8005, ((ushort)0).SetBit(true, 15).SetBits(5, 0, 10));
            Assert.Equal(0x7F, ((byte)0xFF).SetBit(false, 7));

            Assert.Equal(0x3412, BitsOperator.SwapBytes((ushort)0x1234));
            Assert.Equal(0x78563412u, BitsOperator.SwapBytes(0x12345678u));
            Assert.Equal(-1, BitsOperator.GetHighestBit(0));
            Assert.Equal(8, BitsOperator.GetHighestBit(0x1FF));

            BitArray flags = BitsOperator.GetFlags(0x0000A500u, 8, 16);
            Assert.Equal(8, flags.Length);
            Assert.Equal(new byte[] { 0xA5 }, flags.ToByteArray());
        }

        [Fact]
        public void CyclicRedundancyCheckGivesStandardChecksums()
        {
            byte[] check = Encoding.ASCII.GetBytes("123456789");
            Assert.Equal(0x4B37, CyclicRedundancyCheck.CountCRC16(check, 9));
            Assert.Equal(0xCBF43926u, CyclicRedundancyCheck.CountCRC32(check, 9));

            uint inParts = CyclicRedundancyCheck.UpdateCRC32(check, 4, 0);
            inParts = CyclicRedundancyCheck.UpdateCRC32(check.Skip(4).ToArray(), 5, inParts);
            Assert.Equal(0xCBF43926u, inParts);

            var stream = new MemoryStream(new byte[] { 0, 0 }.Concat(check).ToArray()) { Position = 2 };
            Assert.Equal(0x4B37, CyclicRedundancyCheck.Crc16(stream));
            stream.Position = 2;
            Assert.Equal(CyclicRedundancyCheck.Crc16(check, 0, 4), CyclicRedundancyCheck.Crc16(stream, 4));
            Assert.Throws<EndOfStreamException>(() => CyclicRedundancyCheck.Crc16(stream, 6));
        }

        [Fact]
        public void BinaryCodedDecimalPacksTheControllerClock()
        {
            Assert.Equal(47, BinaryCodedDecimal.ToByte(0x47));

            var time = new DateTime(2023, 12, 31, 23, 59, 58, 700);
            byte[] packed = BinaryCodedDecimal.ToBcd(time, out byte tenths);
            Assert.Equal(new byte[] { 0x23, 0x59, 0x58, 0x31, 0x12, 0x23 }, packed);
            Assert.Equal(7, tenths);
            Assert.Equal(time, BinaryCodedDecimal.ToDateTime(packed, tenths));
            Assert.Equal(time.AddMilliseconds(-700), BinaryCodedDecimal.ToDateTime(packed));

            var precise = time.AddMilliseconds(45);
            Assert.Equal(time.AddMilliseconds(40), BinaryCodedDecimal.ToDateTimeWithMilliseconds(BinaryCodedDecimal.ToBcdWithMilliseconds(precise)));
            Assert.Throws<ArgumentOutOfRangeException>(() => BinaryCodedDecimal.ToDateTime(new byte[] { 0x25, 0, 0, 1, 1, 0 }));
        }

        [Fact]
        public void InputFormatConversionAndStringExtensionsParseAndFormat()
        {
            Assert.Equal(31, "0x1F".ToByte());
            Assert.Equal(-1, "0xFFFF".ToInt16());
            Assert.Throws<OverflowException>(() => "65535".ToInt16());
            Assert.Equal(65535u, "0xFFFF".ToUInt32());
            Assert.True("2".ToBool());
            Assert.Throws<FormatException>(() => "0x".ToInt32());
            Assert.Equal(new List<byte> { 1, 2, 3 }, "1,2,3".ToListOfByte());

            Assert.Equal(new byte[] { 0x0A, 0xBC }, Conversion.FromHexString("ABC", null));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, Conversion.FromHexString("A FF"));
            Assert.Equal("0A FF ", Conversion.ToString(new byte[] { 0x0A, 0xFF }));
            Assert.Equal("11 00000001", Conversion.ToString(new BitArray(new[] { true, false, false, false, false, false, false, false, true, true })));
            Assert.Equal("1000", Conversion.ToStringLeastSignificantBitLeft(new BitArray(new[] { true, false, false, false, true }), 4));

            Assert.Equal("abc", "abc\0def".TrimNullTerminated());
            Assert.True("Hello".Contains("hELL", StringComparison.OrdinalIgnoreCase));
            Assert.Equal("Zlutoucky kun", "Žluťoučký kůň".RemoveDiacritics());
            Assert.Equal("b-a", "a-b".Replace(new Dictionary<string, string> { { "a", "b" }, { "b", "a" } }));
            Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0, 0 }, "ab".ToByteArray(4));
        }

        [Fact]
        public void MotorolaSRecordCollectionLoadsAFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "S00600004844521B\r\nS1060100010203F2\nS2070100000A0B0CD6\nS9030000FC\n");
                MotorolaSRecordCollection records = MotorolaSRecordCollection.Load(path);

                Assert.Equal(4, records.Count);
                Assert.Equal("HDR", records.Header);
                Assert.Equal(RecordType.Data16, records[1].Type);
                Assert.Equal(0x0100u, records[1].Address);
                Assert.Equal(new byte[] { 1, 2, 3 }, records[1].Data);
                Assert.Equal(RecordType.Data24, records[2].Type);
                Assert.Equal(0x010000u, records[2].Address);
                Assert.Equal(new byte[] { 0x0A, 0x0B, 0x0C }, records[2].Data);
                Assert.Equal(RecordType.Termination16, records[3].Type);

                File.WriteAllText(path, "S1060100010203F1\n");
                Assert.Throws<InvalidFormatException>(() => MotorolaSRecordCollection.Load(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void StreamCryptoOperationEncryptsAndDecryptsAStream()
        {
            byte[] plain = Encoding.ASCII.GetBytes("controller configuration data, 37 b");
            var stream = new MemoryStream();
            stream.Write(plain, 0, plain.Length);

            StreamCryptoOperation.CryptoOperation(stream, true);
            byte[] encrypted = stream.ToArray();
            Assert.Equal(40, encrypted.Length); // padded to whole DES blocks
            Assert.NotEqual(plain, encrypted.Take(plain.Length).ToArray());

            StreamCryptoOperation.CryptoOperation(stream, false);
            Assert.Equal(plain, stream.ToArray());
        }
    }
}
