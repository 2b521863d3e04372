/*
 * Signed 32-bit fixed-point value stored through BitConverter. Reading it scales the raw int by
 * DecimalPlaces, and Load rounds back after multiplying by 10 to the power of DecimalPlaces.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Integer32 : Integer
    {
        public Integer32(byte decimalPlaces)
            : base(DataTypeIdentifier.Signed32, decimalPlaces)
        { }

        public Integer32()
            : this(0)
        { }

        /// <summary>
        /// The implicit double conversion runs first, so the returned int is the scaled value
        /// rounded, not the raw stored integer.
        /// </summary>
        public static explicit operator int(Integer32 value)
        {
            return Convert.ToInt32(value);
        }

        public static implicit operator Integer32(int value)
        {
            Integer32 result = new Integer32();
            result.Read(BitConverter.GetBytes(value));
            return result;
        }

        public static implicit operator double(Integer32 value)
        {
            return BitConverter.ToInt32(value.Data, 0) * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }

        /// <summary>
        /// For example, 2.25 with two decimal places stores 225. Results outside the int range
        /// throw OverflowException from Convert.ToInt32.
        /// </summary>
        public override void Load(double d)
        {
            Read(BitConverter.GetBytes(Convert.ToInt32(d*Math.Pow(10, DecimalPlaces))));
        }

        /// <summary>
        /// The bytes 00 00 00 80, which are int.MinValue in little-endian order, mark an invalid
        /// reading.
        /// </summary>
        protected override bool? IsValueInvalid()
        {
            return Data[0] == 0x00 && Data[1] == 0x00
                && Data[2] == 0x00 && Data[3] == SignedByteMinValue;
        }
    }
}
