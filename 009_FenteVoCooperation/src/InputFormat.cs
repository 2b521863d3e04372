/*
 * Parses text into numbers and flags. Each converter checks for a "0x" prefix through IsHex and
 * then calls the matching Convert method with base 16, otherwise with base 10. ToBool reads a byte
 * and treats any nonzero value as true.
 */
using System;
using System.Collections.Generic;

namespace FenteVo.Cooperation
{
    public static class InputFormat
    {
        private const string HexPrefix = "0x";

        /// <summary>
        /// A string needs at least three characters to count as hex, so "0x" alone goes to the
        /// decimal parser and throws. The prefix is not stripped, because Convert with base 16
        /// accepts it.
        /// </summary>
        private static bool IsHex(string s)
        {
            if (s.Length < 3)
                return false;

            return s.Substring(0, 2).Equals(HexPrefix, StringComparison.OrdinalIgnoreCase);
        }

        #region Methods: String To Int

        public static byte ToByte(this string s)
        {
            if (IsHex(s))
                return Convert.ToByte(s, 16);
            else
                return Convert.ToByte(s);
        }

        public static short ToInt16(this string s)
        {
            if (IsHex(s))
                return Convert.ToInt16(s, 16);
            else
                return Convert.ToInt16(s);
        }

        public static ushort ToUInt16(this string s)
        {
            if (IsHex(s))
                return Convert.ToUInt16(s, 16);
            else
                return Convert.ToUInt16(s);
        }

        public static int ToInt32(this string s)
        {
            if (IsHex(s))
                return Convert.ToInt32(s, 16);
            else
                return Convert.ToInt32(s);
        }

        public static uint ToUInt32(this string s)
        {
            if (IsHex(s))
                return Convert.ToUInt32(s, 16);
            else
                return Convert.ToUInt32(s);
        }

        /// <summary>
        /// For example, "0x00" gives false and "2" gives true, while "256" throws because the value
        /// is parsed as a byte.
        /// </summary>
        public static bool ToBool(this string s)
        {
            if (IsHex(s))
                return Convert.ToByte(s, 16) != 0;
            else
                return Convert.ToByte(s) != 0;
        }
        #endregion

        #region Methods: String To List

        /// <summary>
        /// Each part is parsed as decimal without IsHex, so "0x10" throws. An empty line or a
        /// trailing separator yields an empty part, which also throws.
        /// </summary>
        public static List<byte> ToListOfByte(this string line, char separator = ',')
        {
            var axis = line.Split(separator);
            var loginLevel = new List<byte>();

            foreach (var a in axis)
            {
                loginLevel.Add(Convert.ToByte(a));
            }
            return loginLevel;
        }
        #endregion
    }
}
