/*
 * Signed 16-bit fixed-point value stored through BitConverter, so it is little-endian on common
 * hosts. Its double view is scaled by DecimalPlaces, and the bytes 00 80, which are
 * short.MinValue, mark an invalid reading.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Integer16 : Integer
    {
        public Integer16(byte decimalPlaces)
            : base(DataTypeIdentifier.Signed16, decimalPlaces)
        { }

        public Integer16()
            : this(0)
        { }

        /// <summary>
        /// Convert.ToInt16 receives the scaled double through the implicit conversion, so the
        /// result is that value rounded: raw 1234 with two places gives 12.
        /// </summary>
        public static explicit operator short(Integer16 value)
        {
            return Convert.ToInt16(value);
        }

        public static implicit operator Integer16(short value)
        {
            Integer16 result = new Integer16();
            result.Read(BitConverter.GetBytes(value));
            return result;
        }

        public static implicit operator double(Integer16 value)
        {
            return BitConverter.ToInt16(value.Data, 0) * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }

        /// <summary>
        /// For example, 1.5 with one decimal place stores 15. A scaled value outside the short
        /// range throws OverflowException before Data changes.
        /// </summary>
        public override void Load(double d)
        {
            Read(BitConverter.GetBytes(Convert.ToInt16(d*Math.Pow(10, DecimalPlaces))));
        }

        protected override bool? IsValueInvalid()
        {
            return Data[0] == 0x00 && Data[1] == SignedByteMinValue;
        }
    }
}
