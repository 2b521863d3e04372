/*
 * Converts between little-endian byte arrays and integer, scaled-decimal and hex-string values.
 * ToDecimal and ToRawData scale by powers of ten, so stored integers carry a fixed count of
 * decimal places, and the sizes come from DataTypeConversions.TypeSize. The hex helpers turn raw
 * byte blocks into strings for XML attributes and back.
 */
using System;
using FenteVo.ExternalUserTexts;

namespace FenteVo.NanoEdit.Configuration
{
    public class DataParser
    {
        /// <summary>
        /// Little-endian assembly: {0x34, 0x12} gives 0x1234 = 4660. An empty array gives 0.
        /// </summary>
        public static int ToInt(byte[] data)
        {
            int value = 0;

            for (int i = 0; i < data.Length; i++)
                value |= data[i] << (8 * i);

            return value;
        }

        /// <summary>
        /// Writes the low bytes of value little-endian and drops higher bytes, so 0x1234 with
        /// length 1 gives {0x34}.
        /// </summary>
        static byte[] ToRawData(long value, int length)
        {
            byte[] result = new byte[length];

            for (int i = 0; i < length; i++)
                result[i] = (byte)(value >> (i * 8));

            return result;
        }

        #region Type conversions

        /// <summary>
        /// Interprets the bytes by type and divides by 10^decimalPlaces: raw Int16 1234 with 2
        /// places gives 12.34. A type not listed gives 0.
        /// </summary>
        public static decimal ToDecimal(byte[] data, DataType type, byte decimalPlaces)
        {
            decimal result = 0m;

            switch (type)
            {
                case DataType.Int8:
                    result = ToInt8(data);
                    break;
                case DataType.Int16:
                    result = ToInt16(data);
                    break;
                case DataType.Int32:
                    result = ToInt32(data);
                    break;
                case DataType.Uns8:
                    result = ToUns8(data);
                    break;
                case DataType.Uns16:
                    result = ToUns16(data);
                    break;
                case DataType.Uns32:
                    result = ToUns32(data);
                    break;
                case DataType.StrList:
                    result = ToStrList(data);
                    break;
            }

            if (decimalPlaces > 0)
                return result / (decimal)Math.Pow(10, decimalPlaces);
            else
                return result;
        }

        public static byte[] ToRawData(long value, DataType type)
        {
            return ToRawData(value, DataTypeConversions.TypeSize(type));
        }

        /// <summary>
        /// Multiplies by 10^decimalPlaces and casts to long, which truncates toward zero: 12.345
        /// with 2 places becomes 1234.
        /// </summary>
        public static byte[] ToRawData(decimal value, DataType type, int decimalPlaces)
        {
            if (decimalPlaces > 0)
                value *= (decimal)Math.Pow(10, decimalPlaces);

            int size = DataTypeConversions.TypeSize(type);

            return ToRawData((long)value, size);
        }

        public static sbyte ToInt8(byte[] data) { return (sbyte)data[0]; }
        /// <summary>
        /// The narrowing cast restores the sign: {0xFF, 0xFF} assembles to 65535, and the cast to
        /// short gives -1.
        /// </summary>
        public static short ToInt16(byte[] data) { return (short)ToInt(data); }
        public static int ToInt32(byte[] data) { return ToInt(data); }
        public static byte ToUns8(byte[] data) { return data[0]; }
        public static ushort ToUns16(byte[] data) { return  (ushort)ToInt(data); }
        public static uint ToUns32(byte[] data) { return (uint)ToInt(data); }
        public static byte ToStrList(byte[] data) { return data[0]; }

        /// <summary>
        /// Two hex characters per byte; an odd trailing character is ignored, and Trim lets a pair
        /// such as " A" parse as 10. Non-hex text makes Convert.ToByte throw.
        /// </summary>
        public static byte[] StringToRawData(string rawData)
        {
            byte[] data = new byte[rawData.Length / 2];

            for (int i = 0; i < data.Length; i++)
            {
                string s = rawData.Substring(2 * i, 2).Trim();

                data[i] = Convert.ToByte(s, 16);
            }

            return data;
        }

        /// <summary>
        /// Upper-case, two digits per byte with no separators, so {0x0A, 0xFF} gives "0AFF", the
        /// form StringToRawData reads back.
        /// </summary>
        public static string RawDataToString(byte[] rawData)
        {
            string data = "";

            foreach (byte b in rawData)
                data += String.Format("{0:X2}", b);

            return data;
        }

        #endregion
    }
}
