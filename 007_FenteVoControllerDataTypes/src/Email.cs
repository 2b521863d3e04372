/*
 * Email text stored in a fixed 64-byte string buffer.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Email : String
    {
        public Email()
            : base(DataTypeIdentifier.Email)
        { }
    }
}
