/*
 * Base for fixed-point numbers. Subclasses store an integer in Data and expose it as a double
 * scaled by 10 to the power of minus DecimalPlaces, and Load converts the other way. Formatting
 * uses a fixed-point pattern with DecimalPlaces digits and prints five error characters for
 * invalid values. Parsing goes through double and then Load.
 */
using System;
using System.Globalization;
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public abstract class Decimal : DataType, IFormattable, IParsable
    {
        protected Decimal(DataTypeIdentifier typeIdentifier, byte decimalPlaces)
            : base(typeIdentifier)
        {
           DecimalPlaces = decimalPlaces;
        }

        public byte DecimalPlaces { get; }

        /// <summary>
        /// For example, two decimal places give 0.01, so a stored 1234 reads as 12.34.
        /// </summary>
        public double Exponent
        {
            get { return Math.Pow(10, -1 * DecimalPlaces); }
        }

        public override string ToString()
        {
            return ToString(GetFormatString(), null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(IFormatProvider provider)
        {
            return ToString(GetFormatString(), provider);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            // An invalid value prints as "#####", whatever format is requested.
            return HasInvalidValue ? new string(Enumerable.Repeat(ErrorValueChar, 5).ToArray()) : ToDouble().ToString(format, provider);
        }

        public abstract double ToDouble();

        public void Parse(string s)
        {
            Parse(s, new ParseOptions());
        }

        public void Parse(string s, ParseOptions options)
        {
            // double.Parse can throw FormatException, and Load throws when the scaled value does
            // not fit the integer width.
            Load(double.Parse(s, options.NumberStyles, options.FormatProvider));
        }

        public abstract void Load(double d);

        public bool TryParse(string s)
        {
            return TryParse(s, new ParseOptions());
        }

        public bool TryParse(string s, ParseOptions options)
        {
            double value;
            if(!double.TryParse(s, options.NumberStyles, options.FormatProvider, out value))
                return false;
            // In the integer subclasses, Load converts before calling Read, so an overflow returns
            // false with Data unchanged.
            try
            {
                Load(value);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// For example, DecimalPlaces 2 gives "F2", so 12.34 prints as "12.34", with the decimal
        /// separator taken from the culture.
        /// </summary>
        public string GetFormatString()
        {
            return $"F{DecimalPlaces}";
        }
    }
}
