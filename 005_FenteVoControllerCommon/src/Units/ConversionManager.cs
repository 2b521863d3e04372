/*
 * Converts integer-encoded measurements of pressure, temperature, volume, flow, distance and
 * length between units, held as fixed-point values in 1-, 2- or 4-byte fields. The int overload
 * widens the raw value by DataSize and IsSigned and divides out FromDecimalPlaces. It then applies
 * the function chosen by GetConversion, rescales by ToDecimalPlaces and rounds. It checks the
 * result against the field's range and throws an OverflowException whose Direction says which
 * bound was crossed. The byte-array overload decodes and re-encodes around it with BitConverter,
 * and the overloads taking limits catch that overflow and substitute the caller's low or high
 * limit.
 */
using System;

namespace FenteVo.Controller.Common.Units
{
    public static class ConversionManager
    {
        public static double BarToPsi(double value) => value * PsiInBar;

        public static double PsiToBar(double value) => value / PsiInBar;

        public static double KilometerToMile(double value) => value * MilesInKm;

        public static double MileToKilometer(double value) => value / MilesInKm;

        public static double LiterToGallon(double value) => value * GallonsInLiter;

        public static double GallonToLiter(double value) => value / GallonsInLiter;

        /// <summary>
        /// Example: 100 Celsius gives 1.8 * 100 + 32 = 212 Fahrenheit, and the inverse gives (212 -
        /// 32) / 1.8 = 100 again.
        /// </summary>
        public static double CelsiusToFahrenheit(double value) => 1.8 * value + 32;

        public static double FahrenheitToCelsius(double value) => (value - 32) / 1.8;

        public static double MeterToFoot(double value) => value * FeetInMeter;

        public static double FootToMeter(double value) => value / FeetInMeter;
        
        /// <summary>
        /// Each factor is how many target units make one source unit, and every inverse conversion
        /// divides by the same constant, so a round trip returns the input up to floating-point
        /// error.
        /// </summary>
        private const double PsiInBar = 14.5038;
        private const double MilesInKm = 0.621371;
        private const double GallonsInLiter = 0.264172;
        private const double FeetInMeter = 3.280839895;

        /// <summary>
        /// limitUsed is assigned before the conversion because an out parameter must be set on
        /// every path. Only OverflowException is caught, so invalid sizes and unknown unit pairs
        /// still propagate. Example: a 1-byte unsigned result of 300 overflows Over and returns
        /// overflowHighLimit.
        /// </summary>
        public static int Convert(int value, ConversionSettings conversionPair,
            int overflowLowLimit, int overflowHighLimit, out bool limitUsed)
        {
            try
            {
                limitUsed = false;

                return Convert(value, conversionPair);
            }
            catch (OverflowException overFlowException)
            {
                limitUsed = true;

                return overFlowException.Direction == OverflowDirection.Over ? 
                    overflowHighLimit : 
                    overflowLowLimit;
            }
        }

        public static byte[] Convert(byte[] value, ConversionSettings conversionPair,
            byte[] overflowLowLimit, byte[] overflowHighLimit, out bool limitUsed)
        {
            // Checking the limit lengths first ensures that a substituted limit always has the
            // same width as a converted result would have.
            if (overflowLowLimit.Length != conversionPair.DataSize ||
                overflowHighLimit.Length != conversionPair.DataSize)
                throw new ArgumentException("Invalid limits length.");

            try
            {
                limitUsed = false;

                return Convert(value, conversionPair);
            }
            catch (OverflowException overFlowException)
            {
                limitUsed = true;

                return overFlowException.Direction == OverflowDirection.Over ? 
                    overflowHighLimit : 
                    overflowLowLimit;
            }
        }

        public static byte[] Convert(byte[] value, ConversionSettings conversionPair)
        {
            // Only the first DataSize bytes are read; any extra bytes are ignored.
            if (value.Length < conversionPair.DataSize)
                throw new ArgumentException($"{nameof(value)} is to short, expected {conversionPair.DataSize}");

            int valueConvertable;
            var error = $"Invalid data size {conversionPair.DataSize}";

            switch (conversionPair.DataSize)
            {
                case 1:
                    // The bytes are always read as signed here, and the int overload reinterprets
                    // them through IsSigned. Example: 0xFF becomes -1, then (byte)-1 gives 255
                    // when unsigned.
                    valueConvertable = (sbyte)value[0];
                    break;
                case 2:
                    valueConvertable = BitConverter.ToInt16(value, 0);
                    break;
                case 4:
                    valueConvertable = BitConverter.ToInt32(value, 0);
                    break;
                default:
                    throw new ArgumentException(error);
            }

            var converted = Convert(valueConvertable, conversionPair);
            switch (conversionPair.DataSize)
            {
                case 1:
                    // The converted value already fits the field's range, so narrowing to one byte
                    // keeps its bit pattern. For example, an unsigned 200 stays the byte 200.
                    return new[] { unchecked((byte)(sbyte)converted) };
                case 2:
                    return BitConverter.GetBytes((short)converted);
                case 4:
                    return BitConverter.GetBytes(converted);
                default:
                    throw new ArgumentException(error);
            }
        }

        public static int Convert(int value, ConversionSettings conversionPair)
        {
            double valueConvertable;
            switch (conversionPair.DataSize)
            {
                case 1:
                    // Casting to the field's width and signedness recovers the stored value.
                    // Example: -1 with DataSize 2 and unsigned becomes 65535.
                    valueConvertable = conversionPair.IsSigned ? (sbyte)value : (byte)value;
                    break;
                case 2:
                    valueConvertable = conversionPair.IsSigned ? (short)value : (ushort)value;
                    break;
                case 4:
                    valueConvertable = conversionPair.IsSigned ? value : (uint)value;
                    break;
                default:
                    throw new ArgumentException($"Invalid data size {conversionPair.DataSize}");
            }

            // Example: 25 with one source decimal place is 2.5 bar, which is 36.2595 psi. With one
            // target decimal place that becomes 362.595, which rounds to 363.
            valueConvertable /= Math.Pow(10, conversionPair.FromDecimalPlaces);

            var conversion = GetConversion(conversionPair.From, conversionPair.To);

            valueConvertable = conversion(valueConvertable);

            // Math.Round without a mode rounds midpoints to even, so 2.5 becomes 2 and 3.5 becomes
            // 4.
            valueConvertable = Math.Round(valueConvertable * Math.Pow(10, conversionPair.ToDecimalPlaces));

            // Example: DataSize 2 gives 65536, so the signed range is -32768..32767 and the
            // unsigned range is 0..65535.
            var overflowUpperLimit = (long)Math.Pow(2, 8 * conversionPair.DataSize);
            var overflowLowerLimit = conversionPair.IsSigned ? -overflowUpperLimit / 2 : 0;
            overflowUpperLimit = conversionPair.IsSigned ? (overflowUpperLimit / 2) - 1 : overflowUpperLimit - 1;

            var message =
                $"Converted value {valueConvertable} can't be stored in {conversionPair.DataSize} byte(s).";

            if (valueConvertable < overflowLowerLimit)
                throw new OverflowException(message) { Direction = OverflowDirection.Under };

            if (valueConvertable > overflowUpperLimit)
                throw new OverflowException(message) { Direction = OverflowDirection.Over };

            // Casting through long and unchecked lets unsigned 4-byte results above int.MaxValue
            // keep their 32-bit pattern. For example, 4294967295 becomes -1, which GetBytes
            // encodes back to the same four bytes.
            return unchecked((int)(long)valueConvertable);
        }

        private delegate double ConversionFunc(double value);

        /// <summary>
        /// Identical units return the identity function whatever their kind. Liter and
        /// liter-per-hour pairs share one factor, and any other pair throws
        /// UnknownConversionException.
        /// </summary>
        private static ConversionFunc GetConversion(Unit from, Unit to)
        {
            if (from == to)
                return NoConversion;

            if (from == Unit.Bar && to == Unit.PoundPerSquareInch)
                return BarToPsi;

            if (from == Unit.PoundPerSquareInch && to == Unit.Bar)
                return PsiToBar;

            if (from == Unit.Celsius && to == Unit.Fahrenheit)
                return CelsiusToFahrenheit;

            if (from == Unit.Fahrenheit && to == Unit.Celsius)
                return FahrenheitToCelsius;

            if (from == Unit.Liter && to == Unit.Gallon ||
                from == Unit.LiterPerHour && to == Unit.GallonPerHour)
                return LiterToGallon;

            if (from == Unit.Gallon && to == Unit.Liter ||
                from == Unit.GallonPerHour && to == Unit.LiterPerHour)
                return GallonToLiter;

            if (from == Unit.Kilometer && to == Unit.Mile)
                return KilometerToMile;

            if (from == Unit.Mile && to == Unit.Kilometer)
                return MileToKilometer;

            if (from == Unit.Meter && to == Unit.Foot)
                return MeterToFoot;

            if (from == Unit.Foot && to == Unit.Meter)
                return FootToMeter;

            throw new UnknownConversionException($"Unknown conversion from {from} to {to}");
        }

        /// <summary>
        /// Used when source and target units are equal, so only the decimal-place rescaling and
        /// range check apply.
        /// </summary>
        private static double NoConversion(double value) => value;
    }
}
