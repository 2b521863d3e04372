/*
 * One-byte bit field: converting from a byte stores it as Data[0], and converting back returns
 * that same byte.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Binary8 : Binary
    {
        public Binary8()
            : base(DataTypeIdentifier.Binary8)
        {}

        public static implicit operator Binary8(byte value)
        {
            Binary8 result = new Binary8();
            result.Read(new[] { value });
            return result;
        }

        public static implicit operator byte(Binary8 value)
        {
            return value.Data[0];
        }
    }
}
