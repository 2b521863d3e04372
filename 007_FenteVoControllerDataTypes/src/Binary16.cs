/*
 * Two-byte bit field that converts to and from ushort through BitConverter. The byte order in Data
 * follows the host, so on little-endian platforms the low byte sits in Data[0].
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Binary16 : Binary
    {
        public Binary16()
            : base(DataTypeIdentifier.Binary16)
        { }

        public static implicit operator Binary16(ushort value)
        {
            Binary16 result = new Binary16();
            result.Read(BitConverter.GetBytes(value));
            return result;
        }

        public static implicit operator ushort(Binary16 value)
        {
            return BitConverter.ToUInt16(value.Data, 0);
        }
    }
}
