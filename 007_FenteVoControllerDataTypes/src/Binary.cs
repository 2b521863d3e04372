/*
 * Base for fixed-width bit-field types. The raw Data bytes are expanded into a BitArray and
 * rendered as '1' and '0' characters, one per bit, with optional grouping. A bit whose per-bit
 * state has an active sensor failure prints as ErrorValueChar instead.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public abstract class Binary : DataType
    {
        protected Binary(DataTypeIdentifier typeIdentifier)
            : base(typeIdentifier)
        {}

        /// <summary>
        /// Bits are printed in BitArray order, starting with the least significant bit of byte 0,
        /// so a Binary8 holding 0x05 prints "10100000". bitsCount may not exceed 8 times
        /// Data.Length.
        /// </summary>
        public string ToString(int bitsCount, char groupSeparator = ' ', int groupLength = 0)
        {
            BitArray bitArray = new BitArray(Data);
            if(bitsCount < 0 || bitsCount > bitArray.Length)
                throw new ArgumentOutOfRangeException("bitsCount");
            if(groupLength < 0)
                throw new ArgumentOutOfRangeException("groupLength");
            StringBuilder stringBuilder = new StringBuilder(bitsCount + (groupLength > 0 ? bitsCount / groupLength : 0));
            for(int i = 0; i < bitsCount; i++)
            {
                // A separator goes before each bit index that is a multiple of groupLength, but
                // never before the first or the last bit. With 16 bits and groupLength 8 the
                // output is eight digits, the separator, then eight more.
                if(i > 0 && i < bitsCount - 1 && groupLength > 0 && i % groupLength == 0)
                    stringBuilder.Append(groupSeparator);
                stringBuilder.Append(BitToChar(bitArray, i));
            }
            return stringBuilder.ToString();
        }

        private char BitToChar(BitArray bitArray, int bitIndex)
        {
            // When States is set it is indexed by bit number, so it needs at least as many entries
            // as there are bits printed.
            bool isErrorValue = States != null && States[bitIndex].SensorFail.HasFlag(ProtectionState.Active);
            char isSetChar = bitArray[bitIndex] ? '1' : '0';
            return !isErrorValue ? isSetChar : ErrorValueChar;
        }

        public string ToString(char separator, int groupLength)
        {
            return ToString(8*Data.Length, separator, groupLength);
        }

        public override string ToString()
        {
            return ToString(8 * Data.Length, ' ', 0);
        }

        public bool GetBit(int index)
        {
            BitArray bitArray = new BitArray(Data);
            if(index < 0 || index > bitArray.Length)
                throw new ArgumentOutOfRangeException();
            return bitArray.Get(index);
        }
    }
}
