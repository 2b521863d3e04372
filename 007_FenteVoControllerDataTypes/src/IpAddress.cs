/*
 * IP address text held in a fixed 16-byte string buffer.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class IpAddress : String
    {
        public IpAddress()
            : base(DataTypeIdentifier.IpAddress)
        { }
    }
}
