/*
 * Four-byte bit field that converts to and from uint through BitConverter. Data therefore holds
 * the host byte order, with the lowest byte first on little-endian platforms.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Binary32: Binary
    {
        public Binary32()
            : base(DataTypeIdentifier.Binary32)
        {}

        public static implicit operator Binary32(uint value)
        {
            Binary32 result = new Binary32();
            result.Read(BitConverter.GetBytes(value));
            return result;
        }

        public static implicit operator uint(Binary32 value)
        {
            return BitConverter.ToUInt32(value.Data, 0);
        }
    }
}
