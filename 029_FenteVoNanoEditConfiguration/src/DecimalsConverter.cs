/*
 * Rescales fixed-point integers from one count of decimal places to another.
 */
using System;

namespace FenteVo.NanoEdit.Configuration
{
    public class DecimalsConverter
    {
        public static uint ConvertUint(byte fromDecimals, byte toDecimals, uint value)
        {
            // Truncates toward zero after scaling, e.g. 1234 from 2 to 1 decimals gives 123.
            return (uint)(value * Math.Pow(10, toDecimals - fromDecimals));
        }

        public static int ConvertInt(byte fromDecimals, byte toDecimals, int value)
        {
            // Rounds after scaling instead, e.g. 1236 from 2 to 1 decimals gives 124.
            return (int)Math.Round(value * Math.Pow(10, toDecimals - fromDecimals));
        }
    }
}
