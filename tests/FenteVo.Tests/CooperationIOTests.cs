/*
 * Checks the cooperation library's I/O helpers on literal inputs: number and hex conversions,
 * string extensions, Motorola S-record loading and stream encryption. The S-record test writes a
 * temp file, loads it, then rewrites it with one bad checksum; finally deletes the file either
 * way.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using Xunit;

namespace FenteVo.Tests
{
    public class CooperationIOTests
    {
        [Fact]
        public void InputFormatConversionAndStringExtensionsParseAndFormat()
        {
            Assert.Equal(31, "0x1F".ToByte());
            // Hex text is read as a bit pattern, so 0xFFFF fits Int16 as -1, while decimal 65535
            // overflows.
            Assert.Equal(-1, "0xFFFF".ToInt16());
            Assert.Throws<OverflowException>(() => "65535".ToInt16());
            Assert.Equal(65535u, "0xFFFF".ToUInt32());
            Assert.True("2".ToBool());
            Assert.Throws<FormatException>(() => "0x".ToInt32());
            Assert.Equal(new List<byte> { 1, 2, 3 }, "1,2,3".ToListOfByte());

            // Odd-length hex gains a leading zero, so "ABC" reads as 0A BC; in "A FF" each
            // space-separated group is a byte of its own.
            Assert.Equal(new byte[] { 0x0A, 0xBC }, Conversion.FromHexString("ABC", null));
            Assert.Equal(new byte[] { 0x0A, 0xFF }, Conversion.FromHexString("A FF"));
            Assert.Equal("0A FF ", Conversion.ToString(new byte[] { 0x0A, 0xFF }));
            // Ten bits print as bytes, most significant first, high byte leading: bits 9 and 8
            // give "11", bits 7 to 0 give "00000001".
            Assert.Equal("11 00000001", Conversion.ToString(new BitArray(new[] { true, false, false, false, false, false, false, false, true, true })));
            // Only the first four bits count, printed from bit 0, so the set bit 4 is left out.
            Assert.Equal("1000", Conversion.ToStringLeastSignificantBitLeft(new BitArray(new[] { true, false, false, false, true }), 4));

            Assert.Equal("abc", "abc\0def".TrimNullTerminated());
            Assert.True("Hello".Contains("hELL", StringComparison.OrdinalIgnoreCase));
            Assert.Equal("Zlutoucky kun", "Žluťoučký kůň".RemoveDiacritics());
            // Replacements apply at once, not one after another: "a-b" becomes "b-a", where
            // chained replacing would give "a-a" or "b-b".
            Assert.Equal("b-a", "a-b".Replace(new Dictionary<string, string> { { "a", "b" }, { "b", "a" } }));
            Assert.Equal(new byte[] { (byte)'a', (byte)'b', 0, 0 }, "ab".ToByteArray(4));
        }

        [Fact]
        public void MotorolaSRecordCollectionLoadsAFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // Each checksum is the one's complement of the low byte of the line's byte sum,
                // e.g. 06 01 00 01 02 03 sums to 0x0D, giving F2. CRLF and LF line ends are both
                // accepted.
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

                // The same record with checksum F1 in place of F2 must be refused.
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

            // The call replaces the stream's content: the same MemoryStream holds the ciphertext
            // now, and the plain text again after the second call.
            StreamCryptoOperation.CryptoOperation(stream, true);
            byte[] encrypted = stream.ToArray();
            // The 35 ASCII bytes fill five 8-byte blocks.
            Assert.Equal(40, encrypted.Length); // padded to whole DES blocks
            Assert.NotEqual(plain, encrypted.Take(plain.Length).ToArray());

            StreamCryptoOperation.CryptoOperation(stream, false);
            Assert.Equal(plain, stream.ToArray());
        }
    }
}
