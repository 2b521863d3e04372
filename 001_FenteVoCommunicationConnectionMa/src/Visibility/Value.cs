using System;
using System.Text;
using FenteVo.Communication.ConnectionManager;
using FenteVo.Controller.DataTypes;
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using JetBrains.Annotations;

namespace FenteVo.Communication.ConnectionManager.Visibility
{
    /// <summary>
    /// Value.
    /// </summary>
    internal class Value : IComparable<Value>, IEquatable<Value>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        private Value(ushort operand)
        {
            // A constant has no data type and no decimal places, which is what makes IsConstant
            // true. Its two bytes come from BitConverter in machine byte order.
            RawData = BitConverter.GetBytes(operand);
            DataTypeIdentifier = null;
            DecimalPlaces = null;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Value(byte[] data, DataTypeIdentifier dataTypeIdentifier, int decimalPlaces)
        {
            RawData = data;
            DataTypeIdentifier = dataTypeIdentifier;
            DecimalPlaces = decimalPlaces;
        }

        /// <summary>
        /// Raw data.
        /// </summary>
        [CanBeNull]
        private byte[] RawData { get; }

        /// <summary>
        /// Data type identifier.
        /// </summary>
        [CanBeNull]
        private DataTypeIdentifier? DataTypeIdentifier { get; }

        /// <summary>
        /// Decimal places.
        /// </summary>
        [CanBeNull]
        private int? DecimalPlaces { get; }

        /// <summary>
        /// Implicit constant construction from ushort.
        /// </summary>
        /// <param name="value">Value.</param>
        public static implicit operator Value(ushort value) =>
            new Value(value);

        /// <summary>
        /// Implicit conversion to uint.
        /// </summary>
        /// <param name="value">Value.</param>
        public static implicit operator uint(Value value)
        {
            // Only 1, 2 or 4 byte data is accepted, and any other length throws.
            switch (value.RawData.Length)
            {
                case sizeof(byte):
                    return value.RawData[0];

                case sizeof(ushort):
                    return BitConverter.ToUInt16(value.RawData, 0);

                case sizeof(uint):
                    return BitConverter.ToUInt32(value.RawData, 0);
            }

            throw new ArgumentException($"Invalid data length {value.RawData.Length} for uint conversion.");
        }

        /// <summary>
        /// Implicit conversion to double.
        /// </summary>
        /// <param name="value">Value.</param>
        public static implicit operator double(Value value)
        {
            // Only the low 16 bits take part. Data wider than a ushort is truncated before sign
            // handling and scaling.
            int rawValue = (ushort)(uint)value;

            // Constants are returned as the unsigned raw number, with neither sign nor decimal
            // scaling.
            if (value.IsConstant())
            {
                return rawValue;
            }

            if (DataTypeDescription.IsSignedDataType(value.DataTypeIdentifier.Value))
            {
                // Reinterprets the 16 bits as two's complement, e.g. 0xFFF6 becomes -10.
                rawValue = (short)rawValue;
            }

            // Example: raw -10 with 1 decimal place gives -1.0, and raw 1234 with 2 decimal places
            // gives 12.34.
            return rawValue / Math.Pow(10, value.DecimalPlaces.Value);
        }

        /// <summary>
        /// Implicit conversion to string.
        /// </summary>
        /// <param name="value">Value.</param>
        public static implicit operator string(Value value) =>
            Encoding.UTF8.GetString(value.RawData).TrimNullTerminated();

        /// <summary>
        /// Returns true if constant.
        /// </summary>
        public bool IsConstant() =>
            !DecimalPlaces.HasValue || !DataTypeIdentifier.HasValue;

        /// <summary>
        /// Returns true if number, null if unknown.
        /// </summary>
        public bool? IsNumber()
        {
            if (IsConstant())
            {
                return null;
            }

            // Bitmask data is treated as a number as well.
            return
                DataTypeDescription.IsNumberDataType(DataTypeIdentifier.Value) ||
                DataTypeIdentifier == GlobalShared.DataTypeIdentifier.Bitmask;
        }

        /// <summary>
        /// Bitwise and operator.
        /// </summary>
        /// <param name="operand">Operand.</param>
        public uint BitAnd(Value operand)
        {
            // Both sides are cut to 16 bits before masking, e.g. 0x1234 BitAnd 0x00FF gives 0x34.
            var l = (uint)(ushort)(uint)this;
            var r = (uint)(ushort)(uint)operand;

            return l & r;
        }

        /// <summary>
        /// Returns specific bit from value.
        /// </summary>
        /// <param name="operand">Operand.</param>
        public bool? GetBit(Value operand) =>
            ((ulong)(uint)this).GetBit((int)(double)(double)operand);

        /// <summary>
        /// Returns true if is empty string.
        /// </summary>
        public bool IsEmptyString() =>
            (string)this == string.Empty;

        /// <summary>
        /// Returns true if is string, null if unknown.
        /// </summary>
        public bool? IsString()
        {
            // As in IsNumber, a constant has no data type, so the answer is unknown rather than
            // false.
            if (IsConstant())
            {
                return null;
            }

            return DataTypeDescription.IsStringDataType(DataTypeIdentifier.Value);
        }

        /// <summary>
        /// Returns true if contains substring.
        /// </summary>
        /// <param name="substring">Substring operand.</param>
        public bool IsStringContaining(Value substring) =>
            ((string)this).Contains(substring);

        /// <inheritdoc />
        public int CompareTo(Value other)
        {
            // The left operand must carry a data type. Comparing or testing equality with a
            // constant on the left throws, so constants belong on the right.
            if (IsConstant())
            {
                throw new InvalidOperationException("First operand must be data of comm.object");
            }

            if (other.IsConstant())
            {
                // Against a constant, raw unsigned 16-bit values are compared without sign or
                // scaling. For example, data 0xFFF6 of a signed type (-1.0 at 1 decimal place) is
                // greater than constant 5.
                ushort value = (ushort)(uint)this;
                ushort otherValue = (ushort)(uint)other;

                if (value > otherValue)
                {
                    return 1;
                }

                if (otherValue > value)
                {
                    return -1;
                }

                return 0;
            }

            // Otherwise the scaled values are compared, so raw 150 at 1 decimal place and raw 1500
            // at 2 decimal places are equal (both 15.0).
            double doubleValue = (double)(double)this;
            double otherDoubleValue = (double)(double)other;

            if (doubleValue > otherDoubleValue)
            {
                return 1;
            }

            if (otherDoubleValue > doubleValue)
            {
                return -1;
            }

            return 0;
        }

        /// <inheritdoc />
        public bool Equals(Value other) =>
            CompareTo(other) == 0;

        /// <summary>
        /// Operator for ==.
        /// </summary>
        public static bool operator ==(Value left, Value right) =>
            left?.Equals(right) ?? (object)right == null;

        /// <summary>
        /// Operator for !=.
        /// </summary>
        public static bool operator !=(Value left, Value right) =>
            !(left == right);

        /// <summary>
        /// Operator for less than.
        /// </summary>
        public static bool operator <(Value left, Value right) =>
            left.CompareTo(right) < 0;

        /// <summary>
        /// Operator for greater than.
        /// </summary>
        public static bool operator >(Value left, Value right) =>
            left.CompareTo(right) > 0;
    }
}
