/*
 * Signed one-byte fixed-point value. Its byte is read as an sbyte and scaled by DecimalPlaces, and
 * the byte 0x80 marks an invalid reading.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Integer8 : Integer
    {
        public Integer8(byte decimalPlaces)
            : base(DataTypeIdentifier.Signed8, decimalPlaces)
        { }

        public Integer8()
            : this(0)
        { }

        /// <summary>
        /// Goes through the scaled double, so with one decimal place a raw 25 becomes 2.5, which
        /// Convert.ToSByte rounds to 2.
        /// </summary>
        public static explicit operator sbyte(Integer8 value)
        {
            return Convert.ToSByte(value);
        }

        public static implicit operator Integer8(sbyte value)
        {
            Integer8 result = new Integer8();
            // The sbyte is reinterpreted as its byte, so -1 is stored as 0xFF.
            result.Read(new[] {(byte) value});
            return result;
        }

        public static implicit operator double(Integer8 value)
        {
            return (sbyte)value.Data[0] * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }

        public override void Load(double d)
        {
            // Values whose scaled form lies outside -128 to 127 throw OverflowException in
            // Convert.ToSByte.
            Read(new[] {(byte) Convert.ToSByte(d*Math.Pow(10, DecimalPlaces))});
        }

        protected override bool? IsValueInvalid()
        {
            // 0x80 is -128 as an sbyte.
            return Data[0] == 0x80;
        }
    }
}
