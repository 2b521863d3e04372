/*
 * String field of 16 bytes. Parse builds a new instance and throws ArgumentException when the
 * encoded text needs more than 16 bytes.
 */
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class ShortString : String
    {
        public ShortString()
            : base(DataTypeIdentifier.ShortString)
        {}

        public static ShortString Parse(string s, Encoding encoding)
        {
            ShortString ls = new ShortString();
            ls.Load(s, encoding);
            return ls;
        }
    }
}
