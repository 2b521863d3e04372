/*
 * Shared logic for three-byte BCD dates and times. Subclasses decode Data into a nullable DateTime
 * and encode a DateTime back. This class adds formatting, parsing and invalid detection on top. A
 * value that cannot be decoded prints as the subclass error pattern and, when read as a value,
 * counts as invalid.
 */
using System;

namespace FenteVo.Controller.DataTypes
{
    public abstract class FDateTime : DataType, IFormattable, IParsable
    {
        public FDateTime(GlobalShared.DataTypeIdentifier typeIdentifier)
            : base(typeIdentifier)
        { }

        protected abstract Nullable<DateTime> ToDateTime();
        protected abstract string GetFormatString();
        protected abstract string GetErrorValue(string format, IFormatProvider provider);
        protected abstract void Load(DateTime dateTime);

        public override string ToString()
        {
            return ToString(GetFormatString(), null);
        }

        public string ToString(string format)
        {
            return ToString(format, null);
        }

        public string ToString(IFormatProvider provider)
        {
            return ToString(GetFormatString(), provider);
        }

        /// <summary>
        /// Undecodable bytes never throw here; they return the subclass error pattern instead.
        /// </summary>
        public string ToString(string format, IFormatProvider provider)
        {
            Nullable<DateTime> dateTime = ToDateTime();
            if (!dateTime.HasValue)
                return GetErrorValue(format, provider);
            return ((DateTime)dateTime).ToString(format, provider);
        }

        public void Parse(string s)
        {
            Parse(s, new ParseOptions());
        }

        public void Parse(string s, ParseOptions options)
        {
            Load(DateTime.Parse(s, options.FormatProvider, options.DateTimeStyles));
        }

        public bool TryParse(string s)
        {
            return TryParse(s, new ParseOptions());
        }

        /// <summary>
        /// Text that DateTime cannot parse and dates that Load rejects, such as years before 2000
        /// for FDate, both give false.
        /// </summary>
        public bool TryParse(string s, ParseOptions options)
        {
            DateTime value;
            if (!DateTime.TryParse(s, options.FormatProvider, options.DateTimeStyles, out value))
                return false;
            try
            {
                Load(value);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Packs two decimal digits into one byte with the tens in the high nibble, so 47 becomes
        /// 0x47. Values outside 0 to 99 throw.
        /// </summary>
        protected static byte ToBCD(int value)
        {
            if (value < 0 || value > 99)
                throw new ArgumentOutOfRangeException();
            byte[] digits = new byte[2];
            digits[0] = (byte)(value/10);
            digits[1] = (byte)(value - 10*digits[0]);
            return (byte)((digits[0] << 4) | digits[1]);
        }

        /// <summary>
        /// Reverses ToBCD, so 0x47 gives 47. Nibbles above 9 are not rejected; 0x1A decodes to 20.
        /// </summary>
        protected static int FromBCD(byte bcd)
        {
            return 10*((bcd >> 4) & 0x0F) + (bcd & 0x0F);
        }

        /// <summary>
        /// Only 0 and 1 are replaced, since the sample DateTime(1, 1, 1) at midnight has no other
        /// digits in Western numerals.
        /// </summary>
        protected string ReplaceNumbers(string s)
        {
            return s.Replace("0", ErrorValueChar.ToString()).Replace("1", ErrorValueChar.ToString());
        }

        /// <summary>
        /// Any byte pattern the subclass cannot decode counts as invalid.
        /// </summary>
        protected override bool? IsValueInvalid()
        {
            return !ToDateTime().HasValue;
        }
    }
}
