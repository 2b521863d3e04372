using System;
using System.Collections;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Reads and writes single bits and bit fields of integral values. Bit 0 is the least
    /// significant bit; a field is given by its first bit and its count of bits.
    /// </summary>
    public static class BitsOperator
    {
        #region Methods: Core

        private static ulong Mask(int count)
        {
            return count >= 64 ? ulong.MaxValue : (1UL << count) - 1;
        }

        private static ulong GetBits(ulong value, int start, int count)
        {
            return (value >> start) & Mask(count);
        }

        private static ulong PutBits(ulong value, ulong bits, int start, int count)
        {
            ulong mask = Mask(count) << start;
            return (value & ~mask) | ((bits << start) & mask);
        }

        #endregion

        #region Methods: GetBit

        public static bool GetBit(this byte value, int bitOffset) => GetBits(value, bitOffset, 1) != 0;
        public static bool GetBit(this ushort value, int bitOffset) => GetBits(value, bitOffset, 1) != 0;
        public static bool GetBit(this uint value, int bitOffset) => GetBits(value, bitOffset, 1) != 0;
        public static bool GetBit(this ulong value, int bitOffset) => GetBits(value, bitOffset, 1) != 0;

        #endregion

        #region Methods: Get bit fields

        public static byte GetByte(this byte value, int offset, int bitsLength) => (byte)GetBits(value, offset, bitsLength);
        public static byte GetByte(this ushort value, int offset, int bitsLength) => (byte)GetBits(value, offset, bitsLength);
        public static byte GetByte(this uint value, int offset, int bitsLength) => (byte)GetBits(value, offset, bitsLength);
        public static byte GetByte(this ulong value, int offset, int bitsLength) => (byte)GetBits(value, offset, bitsLength);

        public static ushort GetUInt16(this byte value, int offset, int bitsLength) => (ushort)GetBits(value, offset, bitsLength);
        public static ushort GetUInt16(this ushort value, int offset, int bitsLength) => (ushort)GetBits(value, offset, bitsLength);
        public static ushort GetUInt16(this uint value, int offset, int bitsLength) => (ushort)GetBits(value, offset, bitsLength);
        public static ushort GetUInt16(this ulong value, int offset, int bitsLength) => (ushort)GetBits(value, offset, bitsLength);

        public static uint GetUInt32(this uint value, int offset, int bitsLength) => (uint)GetBits(value, offset, bitsLength);
        public static uint GetUInt32(this ulong value, int offset, int bitsLength) => (uint)GetBits(value, offset, bitsLength);

        /// <summary>
        /// The bits from <paramref name="startBit"/> up to, not including, <paramref name="endBit"/>
        /// as flags, the first of them at index 0.
        /// </summary>
        public static BitArray GetFlags(uint value, int startBit, int endBit)
        {
            var flags = new BitArray(endBit - startBit);
            for (int i = 0; i < flags.Length; i++)
                flags[i] = GetBit(value, startBit + i);
            return flags;
        }

        /// <summary>
        /// Index of the highest set bit, -1 for zero.
        /// </summary>
        public static int GetHighestBit(ulong value)
        {
            int bit = -1;
            for (; value != 0; value >>= 1)
                bit++;
            return bit;
        }

        #endregion

        #region Methods: Set bits

        public static byte SetBit(this byte value, bool state, int bitOffset) => (byte)PutBits(value, state ? 1UL : 0, bitOffset, 1);
        public static ushort SetBit(this ushort value, bool state, int bitOffset) => (ushort)PutBits(value, state ? 1UL : 0, bitOffset, 1);
        public static uint SetBit(this uint value, bool state, int bitOffset) => (uint)PutBits(value, state ? 1UL : 0, bitOffset, 1);

        /// <summary>
        /// Puts the low <paramref name="bitsLength"/> bits of <paramref name="bits"/> into the field
        /// starting at <paramref name="offset"/>; the other bits of the value stay.
        /// </summary>
        public static byte SetBits(this byte value, byte bits, int offset, int bitsLength) => (byte)PutBits(value, bits, offset, bitsLength);
        public static ushort SetBits(this ushort value, ushort bits, int offset, int bitsLength) => (ushort)PutBits(value, bits, offset, bitsLength);
        public static uint SetBits(this uint value, uint bits, int offset, int bitsLength) => (uint)PutBits(value, bits, offset, bitsLength);

        #endregion

        #region Methods: Conversion

        public static ushort SwapBytes(ushort value) => (ushort)((value >> 8) | (value << 8));

        public static uint SwapBytes(uint value) =>
            (value >> 24) | ((value >> 8) & 0xFF00u) | ((value << 8) & 0xFF0000u) | (value << 24);

        /// <summary>
        /// Packs the flags into bytes, flag 0 into bit 0 of the first byte.
        /// </summary>
        public static byte[] ToByteArray(this BitArray bits)
        {
            var bytes = new byte[(bits.Length + 7) / 8];
            bits.CopyTo(bytes, 0);
            return bytes;
        }

        #endregion
    }
}
