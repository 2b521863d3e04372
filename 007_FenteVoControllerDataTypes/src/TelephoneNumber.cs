/*
 * Telephone number text held in a fixed 32-byte string buffer.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class TelephoneNumber : String
    {
        public TelephoneNumber()
            : base(DataTypeIdentifier.TelephoneNumber)
        { }
    }
}
