/*
 * String field of 64 bytes. Parse builds a new instance from text and throws ArgumentException
 * when the encoded bytes exceed that length.
 */
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class HugeString: String
    {
        public HugeString()
            : base(DataTypeIdentifier.HugeString)
        {}

        public static HugeString Parse(string s, Encoding encoding)
        {
            HugeString ls = new HugeString();
            ls.Load(s, encoding);
            return ls;
        }
    }
}
