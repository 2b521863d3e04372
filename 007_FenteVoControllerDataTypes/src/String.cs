/*
 * Base for fixed-length text fields. Text is encoded into the zero-padded Data buffer and decoded
 * back up to the first NUL character.
 */
using System;
using System.Text;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public abstract class String: DataType, IParsable
    {
        protected String(DataTypeIdentifier typeIdentifier)
            : base(typeIdentifier)
        {}

        /// <summary>
        /// Bytes after the first NUL are dropped, so "AB" in a 16-byte buffer decodes as "AB"
        /// without 14 trailing NUL characters.
        /// </summary>
        public string ToString(Encoding encoding)
        {
            string result = encoding.GetString(Data);
            int endOfString = result.IndexOf('\0');
            if(endOfString >= 0)
                return result.Remove(endOfString);
            return result;
        }

        public override string ToString()
        {
            return ToString(Encoding.UTF8);
        }

        /// <summary>
        /// Encoded text longer than the buffer throws ArgumentException. Shorter text is padded
        /// with zeros, clearing what was stored before.
        /// </summary>
        public void Load(string s, Encoding encoding)
        {
            Read(encoding.GetBytes(s));
        }

        public void Parse(string s)
        {
            Parse(s, new ParseOptions());
        }

        public void Parse(string s, ParseOptions options)
        {
            Load(s, options.Encoding);
        }

        public bool TryParse(string s)
        {
            return TryParse(s, new ParseOptions());
        }

        /// <summary>
        /// Encoding and length failures come back as false. Data is left unchanged when the text is
        /// too long, because Read checks the length before copying.
        /// </summary>
        public bool TryParse(string s, ParseOptions options)
        {
            try
            {
                Load(s, options.Encoding);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }
    }
}
