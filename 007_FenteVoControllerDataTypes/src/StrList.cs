/*
 * One-byte string-list entry. The byte is stored, converted and parsed as a plain number, with no
 * scaling and no invalid marker.
 */
using System;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class StrList : DataType, IParsable
    {
        public StrList()
            : base(DataTypeIdentifier.StringList)
        {}

        public static implicit operator StrList(byte b)
        {
            StrList d = new StrList();
            d.Load(b);
            return d;
        }

        public static implicit operator byte(StrList strList)
        {
            return strList.Data[0];
        }

        public override string ToString()
        {
            // Prints the byte as a decimal number, for example "7".
            return Convert.ToString(Data[0]);
        }

        public void Parse(string s)
        {
            Parse(s, new ParseOptions());
        }

        public void Parse(string s, ParseOptions options)
        {
            // Text that is not a number or lies outside 0 to 255 throws from byte.Parse before
            // Load runs.
            Load(byte.Parse(s, options.NumberStyles, options.FormatProvider));
        }

        public bool TryParse(string s)
        {
            return TryParse(s, new ParseOptions());
        }

        public bool TryParse(string s, ParseOptions options)
        {
            byte value;
            if(!byte.TryParse(s, options.NumberStyles, options.FormatProvider, out value))
                return false;
            // Any exception from Load turns into false.
            try
            {
                Load(value);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The buffer is exactly one byte, so Read replaces it without padding.
        /// </summary>
        private void Load(byte b)
        {
            Read(new[] {b});
        }
    }
}
