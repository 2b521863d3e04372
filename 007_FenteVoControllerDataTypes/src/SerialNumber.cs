/*
 * Serial number packed into one uint, with the year and month as BCD bytes in the top two bytes
 * and the order number in the low 16 bits. The field keeps the value after BitsOperator.SwapBytes,
 * and converting back to uint applies SwapBytes again.
 */
using System.Runtime.Serialization;
using FenteVo.Cooperation;

namespace FenteVo.Controller.DataTypes
{
    [DataContract]
    public class SerialNumber
    {
        private const ushort YearOffset = 2000;

        /// <summary>
        /// Private but marked as a data member, so serialization carries the stored, swapped form.
        /// </summary>
        [DataMember]
        private uint _serialNumber;

        public byte ManufactureMonth
        {
            get { return BinaryCodedDecimal.ToByte((byte) (_serialNumber >> 16)); }
        }

        public ushort ManufactureYear
        {
            // The top byte holds the year minus 2000 in BCD.
            get { return (ushort) (YearOffset + BinaryCodedDecimal.ToByte((byte) (_serialNumber >> 24))); }
        }

        public ushort OrderNumber
        {
            get { return (ushort) _serialNumber; }
        }

        public static implicit operator SerialNumber(uint serialNumber)
        {
            return new SerialNumber {_serialNumber = BitsOperator.SwapBytes(serialNumber)};
        }

        public static implicit operator uint(SerialNumber serialNumber)
        {
            return BitsOperator.SwapBytes(serialNumber._serialNumber);
        }

        public override string ToString()
        {
            // Shows the stored form as eight hex digits, not the value passed in.
            return $"{_serialNumber:X8}";
        }
    }
}
