/*
 * Date stored as three BCD bytes: day, month, and year minus 2000, converted to and from DateTime.
 * A zero day byte or an impossible date decodes to null. Such a value is then shown as a sample
 * date with its digits replaced by ErrorValueChar.
 */
using System;
using FenteVo.GlobalShared;
using BitsOperator = FenteVo.Cooperation.BitsOperator;

namespace FenteVo.Controller.DataTypes
{
    public class FDate : FDateTime
    {
        private const int YearOffset = 2000;

        /// <summary>
        /// Filling every byte with 0x01 makes a new instance decode to 1 January 2001 rather than
        /// null.
        /// </summary>
        public FDate()
            : base(DataTypeIdentifier.FDate)
        {
            for (int i = 0; i < Data.Length; ++i )
                Data[i] = 0x01;
        }

        public static implicit operator FDate(DateTime date)
        {
            // Years before 2000 are rejected here; years after 2099 fail later in ToBCD.
            if (date.Year < YearOffset)
                throw new ArgumentOutOfRangeException("date");
            FDate result = new FDate();
            result.Load(date);
            return result;
        }

        public static implicit operator Nullable<DateTime>(FDate date)
        {
            // A zero day byte is treated as no date at all.
            if (date.Data[0] == 0x00)
                return null;
            try
            {
                return new DateTime(FromBCD(date.Data[2]) + YearOffset, FromBCD(date.Data[1]), FromBCD(date.Data[0]));
            }
            catch { return null; }
        }

        protected override Nullable<DateTime> ToDateTime()
        {
            return this;
        }

        protected override string GetFormatString()
        {
            return "d";
        }

        /// <summary>
        /// Ignores the requested format and always uses the short date pattern; under the invariant
        /// culture, "01/01/0001" becomes "##/##/####".
        /// </summary>
        protected override string GetErrorValue(string format, IFormatProvider provider)
        {
            // Crop time from date format.
            return ReplaceNumbers(new DateTime(1, 1, 1).ToString("d", provider));
        }

        protected override void Load(DateTime dateTime)
        {
            Read(new[]
            {
                ToBCD(dateTime.Day),
                ToBCD(dateTime.Month),
                ToBCD(dateTime.Year - YearOffset),
            });
        }
    }
}
