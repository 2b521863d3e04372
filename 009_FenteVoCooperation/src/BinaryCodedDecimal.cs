using System;

namespace FenteVo.Cooperation
{
    /// <summary>
    /// Packed decimal (two digits a byte, 47 as 0x47) and the controllers' packed clock: bytes
    /// hour, minute, second, day, month, year (2000 + two digits), then the tenths of a second
    /// as one more digit, or with milliseconds a seventh byte of hundredths of a second.
    /// </summary>
    public static class BinaryCodedDecimal
    {
        private const int YearOffset = 2000;

        public static byte ToByte(byte bcd)
        {
            return (byte)(10 * (bcd >> 4) + (bcd & 0x0F));
        }

        private static byte ToBcd(int value)
        {
            if (value < 0 || value > 99)
                throw new ArgumentOutOfRangeException(nameof(value));
            return (byte)(((value / 10) << 4) | (value % 10));
        }

        public static DateTime ToDateTime(byte[] bcd)
        {
            return ToDateTime(bcd, 0);
        }

        public static DateTime ToDateTime(byte[] bcd, byte tenthsOfSecond)
        {
            return new DateTime(YearOffset + ToByte(bcd[5]), ToByte(bcd[4]), ToByte(bcd[3]),
                ToByte(bcd[0]), ToByte(bcd[1]), ToByte(bcd[2]), 100 * tenthsOfSecond);
        }

        public static DateTime ToDateTimeWithMilliseconds(byte[] bcd)
        {
            return ToDateTime(bcd).AddMilliseconds(10 * ToByte(bcd[6]));
        }

        /// <summary>
        /// Six bytes; the tenths of a second, which they have no room for, come out apart.
        /// </summary>
        public static byte[] ToBcd(DateTime dateTime, out byte tenthsOfSecond)
        {
            tenthsOfSecond = (byte)(dateTime.Millisecond / 100);
            return new[]
            {
                ToBcd(dateTime.Hour), ToBcd(dateTime.Minute), ToBcd(dateTime.Second),
                ToBcd(dateTime.Day), ToBcd(dateTime.Month), ToBcd(dateTime.Year - YearOffset)
            };
        }

        public static byte[] ToBcdWithMilliseconds(DateTime dateTime)
        {
            byte[] bcd = ToBcd(dateTime, out _);
            Array.Resize(ref bcd, 7);
            bcd[6] = ToBcd(dateTime.Millisecond / 10);
            return bcd;
        }
    }
}
