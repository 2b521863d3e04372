using System;
using System.Collections;
using System.Linq;

namespace FenteVo.Cooperation
{
    public static class Conversion
    {
        #region Constants

        private const char BitTrueChar = '1';
        private const char BitFalseChar = '0';

        /// <summary>
        /// By default space is used to visualy group binary string to the groups of 8 bits.
        /// </summary>
        private const char BitSpaceChar = ' ';

        #endregion

        #region Methods: String To Byte
        /// <summary>
        /// With a null separator, the text is read as consecutive digit pairs. An odd length is
        /// padded on the left so the last pair stays whole, e.g. "ABC" becomes "0ABC" and gives
        /// {0x0A, 0xBC}. With a separator, each piece may have one or two digits, e.g. "A FF" gives
        /// {0x0A, 0xFF}. Any piece that is not valid hex, or is larger than FF, makes
        /// Convert.ToByte throw. An empty string with a null separator gives an empty array.
        /// </summary>
        public static byte[] FromHexString(string value, char[] separator)
        {
            string[] splittedHexadecimalStringValues;

            // If  separator character is NULL then each two characters are used as splitted value.
            if (separator == null)
            {
                // Add to the left 0 if the string contains odd chars. Keep the string order in case of range of bytes.
                if (value.Length % 2 != 0)
                {
                    // pad a zero to left
                    value = "0" + value;
                }

                // Create splitted array for each two characters.
                splittedHexadecimalStringValues = new string[value.Length / 2];

                for (int index = 0; index < splittedHexadecimalStringValues.Length; index++)
                    splittedHexadecimalStringValues[index] = value.Substring(2 * index, 2);
            }
            else
            {
                // Use provided separators to split the array.
                splittedHexadecimalStringValues = value.Split(separator);
            }
            

            byte[] bytes = new byte[splittedHexadecimalStringValues.Length];
            for (int i = 0; i < splittedHexadecimalStringValues.Length; i++)
            {
                bytes[i] = Convert.ToByte(splittedHexadecimalStringValues[i], 16);
            }

            return bytes;
        }

        /// <summary>
        /// Space-separated form, as produced by ToString(byte[]).
        /// </summary>
        public static byte[] FromHexString(string value)
        {
            string trimmed = value.TrimEnd(BitSpaceChar);
            return trimmed.Length == 0 ? new byte[0] : FromHexString(trimmed, new char[] { BitSpaceChar });
        }
        #endregion

        #region Methods: Byte To String

        /// <summary>
        /// Each byte becomes two upper-case hex digits plus a space, including after the last one,
        /// e.g. {0x0A, 0xFF} gives "0A FF ". Offset plus count must stay within the array.
        /// </summary>
        public static string ToString(byte[] value, int offset, int count)
        {
            string str = string.Empty;

            for (int index = offset; index < offset + count; index++)
            {
                str += string.Format("{0:X2} ", value[index]);
            }

            return str;
        }

        public static string ToString(byte[] value)
        {
            return ToString(value, 0, value.Length);
        }
        #endregion

        #region Methods: Bit Array To String

        /// <summary>
        /// Bits are collected from index 0 upward and then reversed when msbLeft is set. In that
        /// case bit 0 ends up rightmost. Separators are inserted by index before the reversal, so
        /// groups are counted from the least significant bit. For example, 10 bits in groups of 8
        /// give "xx xxxxxxxx" with msbLeft. A groupCount of zero or less gives no separators.
        /// </summary>
        public static string ToString(BitArray value, int count, char trueChar, char falseChar, bool msbLeft, int groupCount, char separationChar)
        {
            string result = string.Empty;
            for (int index = 0; index < count; index++)
            {
                // Check if there is only one or less item in the result string.
                // Check if index is not to near to the end.
                // Check if index is in increment with group count.
                // Concat separator in this case.
                if (groupCount > 0 && index > 0 && index < value.Length - 1 && index % groupCount == 0)
                    result += separationChar;

                result += value[index] ? trueChar : falseChar;
            }

            return msbLeft ? new string(result.Reverse().ToArray()) : result;
        }

        /// <summary>
        /// Whole array, most significant bit on the left, in groups of 8.
        /// </summary>
        public static string ToString(BitArray value)
        {
            return ToString(value, value.Count, BitTrueChar, BitFalseChar, true, 8, BitSpaceChar);
        }

        /// <summary>
        /// Only the first count bits, bit 0 on the left, in groups of 8.
        /// </summary>
        public static string ToStringLeastSignificantBitLeft(BitArray value, int count)
        {
            return ToString(value, count, BitTrueChar, BitFalseChar, false, 8, BitSpaceChar);
        }
        #endregion
        
    }
}
