using System.IO;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Checksums of controller data: CRC-16 for archives, messages and identification blocks,
    /// CRC-32 for newer configuration tables and firmware.
    /// </summary>
    public static class CyclicRedundancyCheck
    {
        // CRC-16/MODBUS: reflected polynomial 0x8005 (0xA001), initial value 0xFFFF, no final XOR.
        private const ushort Crc16Polynomial = 0xA001;
        private const ushort Crc16Initial = 0xFFFF;

        // CRC-32 (IEEE 802.3, as zlib): reflected polynomial 0x04C11DB7 (0xEDB88320), initial and final XOR 0xFFFFFFFF.
        private const uint Crc32Polynomial = 0xEDB88320;

        private static ushort UpdateCRC16(ushort crc, byte value)
        {
            crc ^= value;
            for (int bit = 0; bit < 8; bit++)
                crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ Crc16Polynomial) : (ushort)(crc >> 1);
            return crc;
        }

        public static ushort Crc16(byte[] data, int offset, int count)
        {
            ushort crc = Crc16Initial;
            for (int i = offset; i < offset + count; i++)
                crc = UpdateCRC16(crc, data[i]);
            return crc;
        }

        public static ushort CountCRC16(byte[] data, uint length)
        {
            return Crc16(data, 0, (int)length);
        }

        /// <summary>
        /// Over the stream from its current position to its end; the position stays where it was.
        /// </summary>
        public static ushort Crc16(Stream stream)
        {
            var position = stream.Position;
            var crc = Crc16(stream, stream.Length - position);
            stream.Position = position;
            return crc;
        }

        /// <summary>
        /// Reads <paramref name="count"/> bytes of the stream from its current position.
        /// </summary>
        public static ushort Crc16(Stream stream, long count)
        {
            ushort crc = Crc16Initial;
            for (long i = 0; i < count; i++)
            {
                int value = stream.ReadByte();
                if (value < 0)
                    throw new EndOfStreamException();
                crc = UpdateCRC16(crc, (byte)value);
            }
            return crc;
        }

        /// <summary>
        /// Continues a CRC-32 over the first <paramref name="length"/> bytes; start with 0.
        /// </summary>
        public static uint UpdateCRC32(byte[] data, uint length, uint crc)
        {
            crc = ~crc;
            for (uint i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ Crc32Polynomial : crc >> 1;
            }
            return ~crc;
        }

        public static uint CountCRC32(byte[] data, uint length)
        {
            return UpdateCRC32(data, length, 0);
        }
    }
}
