/*
 * Variable-length raw byte block whose size comes from the caller. ToString shows each byte as two
 * uppercase hex digits separated by spaces, such as "0A FF".
 */
using System.Linq;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Domain : DataType
    {
        public Domain(int size)
            : base(DataTypeIdentifier.Domain, size)
        {}

        public override string ToString()
        {
            return string.Join(" ", Data.Select(item => item.ToString("X2")));
        }
    }
}
