/*
 * Unsigned integers of one, two or four bytes, kept raw in the inherited Data buffer and read as
 * scaled doubles. Reading multiplies the raw integer by the base class's Exponent. Load multiplies
 * by 10 to the power DecimalPlaces, rounds, and stores the bytes through Read. A raw value with
 * every byte 0xFF is reported as invalid.
 */
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using System;

namespace FenteVo.Controller.DataTypes
{
    public abstract class Unsigned : Decimal
    {
        protected Unsigned(DataTypeIdentifier typeIdentifier, byte decimalPlaces) : base(typeIdentifier, decimalPlaces)
        {
        }
    }

    public class Unsigned16 : Unsigned
    {
        public Unsigned16(byte decimalPlaces) : base(DataTypeIdentifier.Unsigned16, decimalPlaces)
        {
        }

        public Unsigned16() : this(0)
        {
        }

        /// <summary>
        /// Copies the integer's bytes in BitConverter's machine byte order; the result has zero
        /// decimal places.
        /// </summary>
        public static implicit operator Unsigned16(UInt16 value)
        {
            var n = new Unsigned16();
            n.Read((BitConverter.GetBytes(value)));
            return n;
        }

        public static explicit operator UInt16(Unsigned16 value)
        {
            // Converts through the scaled double. Convert rounds halves to even and throws
            // OverflowException if the result does not fit UInt16.
            return Convert.ToUInt16((double)value);
        }

        public static implicit operator double(Unsigned16 value)
        {
            // Raw value times Exponent. Raw 0xFFFF, which is flagged invalid, still converts as
            // 65535 times Exponent.
            return BitConverter.ToUInt16(value.Data, 0) * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }
        public override void Load(double d)
        {
            // With DecimalPlaces 2, 12.5 becomes 1250. Convert rounds .5 cases to even and throws
            // OverflowException for negative results or results above 65535.
            Read(BitConverter.GetBytes(Convert.ToUInt16(d * Math.Pow(10, DecimalPlaces))));
        }

        protected override bool? IsValueInvalid()
        {
            // Raw 0xFFFF is the invalid marker, so 65535 can never be a valid reading. This method
            // never returns null.
            return Data[0] == 0xFF && Data[1] == 0xFF;
        }
    }

    public class Unsigned32 : Unsigned
    {
        public Unsigned32(byte decimalPlaces) : base(DataTypeIdentifier.Unsigned32, decimalPlaces)
        {
        }

        public Unsigned32() : this(0)
        {
        }

        public static implicit operator Unsigned32(UInt32 value)
        {
            var n = new Unsigned32();
            n.Read((BitConverter.GetBytes(value)));
            return n;
        }

        public static explicit operator UInt32(Unsigned32 value)
        {
            return Convert.ToUInt32((double)value);
        }

        public static implicit operator double(Unsigned32 value)
        {
            return BitConverter.ToUInt32(value.Data, 0) * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }
        public override void Load(double d)
        {
            // Same scaling as Unsigned16, but the limit is UInt32.MaxValue.
            Read(BitConverter.GetBytes(Convert.ToUInt32(d * Math.Pow(10, DecimalPlaces))));
        }

        protected override bool? IsValueInvalid()
        {
            // All four bytes must be 0xFF for the value to count as invalid.
            return Data[0] == 0xFF && Data[1] == 0xFF && Data[2] == 0xFF && Data[3] == 0xFF;
        }
    }

    public class Unsigned8 : Unsigned
    {
        public Unsigned8(byte decimalPlaces) : base(DataTypeIdentifier.Unsigned8, decimalPlaces)
        {
        }

        public Unsigned8() : this(0)
        {
        }

        public static implicit operator Unsigned8(byte value)
        {
            var n = new Unsigned8();
            n.Read(new[] { value });
            return n;
        }

        public static explicit operator byte(Unsigned8 value)
        {
            return Convert.ToByte((double)value);
        }

        public static implicit operator double(Unsigned8 value)
        {
            // A single raw byte, so byte order does not matter.
            return value.Data[0] * value.Exponent;
        }

        public override double ToDouble()
        {
            return this;
        }
        public override void Load(double d)
        {
            Read(new[] { Convert.ToByte(d * Math.Pow(10, DecimalPlaces)) });
        }

        protected override bool? IsValueInvalid()
        {
            // Raw 255 is the invalid marker.
            return Data[0] == 0xFF;
        }
    }
}
