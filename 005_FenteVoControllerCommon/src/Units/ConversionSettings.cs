/*
 * Describes one unit conversion: source and target units, decimal places on each side, and the raw
 * value's size and signedness. DetectUnit parses unit text into a Unit.
 */
using System;

namespace FenteVo.Controller.Common.Units
{
    public class ConversionSettings
    {
        public Unit From { get; set; }

        public Unit To { get; set; }

        public int FromDecimalPlaces { get; set; }

        public int ToDecimalPlaces { get; set; }

        public int DataSize { get; set; }

        public bool IsSigned { get; set; }

        public static Unit DetectUnit(string unit)
        {
            // Case and spaces are ignored, so "l / h" matches "L/H". A null unit throws
            // NullReferenceException here, and unlisted text throws UnknownUnitException quoting
            // the original text.
            switch (unit.ToUpperInvariant().Replace(" ", string.Empty))
            {
                case "BAR":
                    return Unit.Bar;
                case "PSI":
                    return Unit.PoundPerSquareInch;
                case "°C":
                    return Unit.Celsius;
                case "°F":
                    return Unit.Fahrenheit;
                case "L":
                    return Unit.Liter;
                case "GAL":
                    return Unit.Gallon;
                case "L/H":
                    return Unit.LiterPerHour;
                case "GAL/H":
                    return Unit.GallonPerHour;
                case "KM":
                    return Unit.Kilometer;
                case "MI":
                    return Unit.Mile;
                case "M":
                    return Unit.Meter;
                case "FT":
                    return Unit.Foot;
                default:
                    throw new UnknownUnitException($"Unknown unit {unit}");
            }
        }

        /// <summary>
        /// Swaps From with To and swaps the two decimal place counts, leaving DataSize and IsSigned
        /// unchanged. Calling it twice restores the settings: Bar with 1 place to PSI with 0
        /// becomes PSI with 0 to Bar with 1.
        /// </summary>
        public void Invert()
        {
            var tmpFrom = From;
            From = To;
            To = tmpFrom;
            var tmpDecimalPlaces = FromDecimalPlaces;
            FromDecimalPlaces = ToDecimalPlaces;
            ToDecimalPlaces = tmpDecimalPlaces;
        }
    }
}
