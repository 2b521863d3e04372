/*
 * String field of 32 bytes. Parse builds a new instance from text, and the read throws when the
 * encoded text is longer than the buffer.
 */
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class LongString : String
    {
        public LongString()
            : base(DataTypeIdentifier.LongString)
        {}

        public static LongString Parse(string s, Encoding encoding)
        {
            LongString ls = new LongString();
            ls.Load(s, encoding);
            return ls;
        }
    }
}
