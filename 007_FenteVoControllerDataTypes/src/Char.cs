/*
 * Single-byte character value: a char is encoded into the one-byte Data buffer and decoded back
 * for display, unless the value is flagged invalid.
 */
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class Char: DataType
    {
        public Char()
            : base(DataTypeIdentifier.Char)
        {}

        /// <summary>
        /// Read rejects encodings longer than one byte with ArgumentException, so under UTF-8 only
        /// ASCII characters can be stored.
        /// </summary>
        public static Char Parse(char c, Encoding encoding)
        {
            Char result = new Char();
            result.Read(encoding.GetBytes(new[] { c }));
            return result;
        }

        public static implicit operator Char(char c)
        {
            return Parse(c, Encoding.UTF8);
        }

        public string ToString(Encoding encoding)
        {
            return HasInvalidValue ? ErrorValueChar.ToString() : encoding.GetString(Data);
        }

        public override string ToString()
        {
            return ToString(Encoding.UTF8);
        }

        /// <summary>
        /// A zero byte marks the value invalid, but HasInvalidValue only uses this after a read
        /// with IsValue set.
        /// </summary>
        protected override bool? IsValueInvalid()
        {
            return Data[0] == 0x00;
        }
    }
}
