/*
 * Base for signed fixed-point integers. Its constant is the top byte 0x80 that, with all lower
 * bytes zero, forms the minimum value used as the invalid marker.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public abstract class Integer : Decimal
    {
        protected const byte SignedByteMinValue = 0x80;

        protected Integer(DataTypeIdentifier typeIdentifier, byte decimalPlaces)
            : base(typeIdentifier, decimalPlaces)
        {
        }
    }
}
