/*
 * Time of day stored as three BCD bytes: hour, minute and second. It is converted to and from
 * DateTime on 1 January of year 1. Bytes that give no valid time become null and print as an error
 * pattern.
 */
using FenteVo.GlobalShared;

namespace FenteVo.Controller.DataTypes
{
    public class FTime : FDateTime
    {
        public FTime()
            : base(DataTypeIdentifier.FTime)
        {}

        public static implicit operator FTime(System.DateTime time)
        {
            FTime result = new FTime();
            result.Load(time);
            return result;
        }

        /// <summary>
        /// A first byte of 36 (0x24) or more is BCD hour 24 or higher and yields null. Other
        /// impossible times are caught from the DateTime constructor.
        /// </summary>
        public static implicit operator System.Nullable<System.DateTime>(FTime time)
        {
            if (time.Data[0] >= 36)
                return null;
            try
            {
                return new System.DateTime(1, 1, 1, FromBCD(time.Data[0]), FromBCD(time.Data[1]), FromBCD(time.Data[2]));
            }
            catch { return null; }
        }

        protected override System.Nullable<System.DateTime> ToDateTime()
        {
            return this;
        }

        protected override string GetFormatString()
        {
            return "T";
        }

        /// <summary>
        /// With format "T" under the invariant culture, midnight prints "00:00:00", which becomes
        /// "##:##:##".
        /// </summary>
        protected override string GetErrorValue(string format, System.IFormatProvider provider)
        {
            // Crop date from time format.
            return ReplaceNumbers(new System.DateTime(1, 1, 1).ToString(format, provider));
        }

        /// <summary>
        /// The date part is dropped; only hour, minute and second are stored.
        /// </summary>
        protected override void Load(System.DateTime dateTime)
        {
            Read(new []
            {
                ToBCD(dateTime.Hour),
                ToBCD(dateTime.Minute),
                ToBCD(dateTime.Second)
            });
        }
    }
}
