/*
 * Packs a controller timer schedule into the inherited Data buffer and exposes it as typed
 * properties. Each property reads a two-byte word from Data at offset 0, 2, 4 or 6, changes its
 * own bit field through BitsOperator, and writes the word back. The nested Daily, Weekly, Monthly,
 * MonthlyDays and Period views all map the same word at offset 6, each with its own field layout,
 * next to Mode at offset 4. Parse fills Data from a dash-separated hex string.
 */
using FenteVo.Cooperation;
using FenteVo.GlobalShared;
using System;
using System.Linq;

namespace FenteVo.Controller.DataTypes
{
    public class Timer : DataType, IParsable
    {
        /// <summary>
        /// Base year for FromYear, which is stored as the number of years after this value.
        /// </summary>
        public const int YearOffset = 2000;

        public Timer() : base(DataTypeIdentifier.Timer)
        {
            Daily = new DailyTimer(this);
            Weekly = new WeeklyTimer(this);
            Monthly = new MonthlyTimer(this);
            MonthlyDays = new MonthlyDaysTimer(this);
            Period = new PeriodTimer(this);
        }

        /// <summary>
        /// Length in minutes, kept in the field at bit 0, width 13, of the word at offset 4, which
        /// it shares with Mode. Thirteen bits allow up to 8191, but the TimeSpan setter caps the
        /// value at 1440.
        /// </summary>
        public ushort Duration
        {
            get => BitsOperator.GetUInt16(GetDataAsUshort(4), 0, 13);
            set => SetDataAsUshort(BitsOperator.SetBits(GetDataAsUshort(4), value, 0, 13), 4);
        }

        public DateTime FirstOccurrence
        {
            // FromTime holds minutes since midnight, so 510 becomes hour 510 / 60 = 8 and minute
            // 510 % 60 = 30. The DateTime constructor throws if the stored fields do not form a
            // real date, for example a stored month of 0.
            get => new DateTime(YearOffset + FromYear, FromMonth, FromDay, FromTime / 60, FromTime % 60, 0);
            set
            {
                // The upper bound follows from the 7-bit FromYear field, which holds at most 127
                // years past YearOffset.
                if (value.Year < YearOffset || value.Year > 2127)
                {
                    throw new ArgumentOutOfRangeException("Year isn't valid (2000-2127)");
                }
                FromYear = (byte)(value.Year - YearOffset);
                FromMonth = (byte)value.Month;
                FromDay = (byte)value.Day;
                // Seconds and smaller parts of value are dropped, so 08:30:45 stores 8 * 60 + 30 =
                // 510.
                FromTime = (ushort)(value.Hour * 60);
                FromTime += (ushort)value.Minute;
            }
        }

        public TimeSpan TimeSpan
        {
            get => TimeSpan.FromMinutes(Duration);
            set
            {
                // Only whole minutes are kept, because integer division drops the remainder: 90
                // minutes 40 seconds stores 90. Exactly one day, 1440 minutes, is still accepted.
                if (value.Ticks / TimeSpan.TicksPerMinute > 1440)
                {
                    throw new ArgumentOutOfRangeException(string.Format("Maximal time span is {0}", TimeSpan.FromDays(1)));
                }
                Duration = (ushort)(value.Ticks / TimeSpan.TicksPerMinute);
            }
        }

        public TimerMode Mode
        {
            // Top three bits of the word at offset 4. Every value from 0 to 7 has a TimerMode
            // name.
            get => (TimerMode)BitsOperator.GetByte(GetDataAsUshort(4), 13, 3);
            set => SetDataAsUshort(BitsOperator.SetBits(GetDataAsUshort(4), (ushort)value, 13, 3), 4);
        }

        public DailyTimer Daily { get; }

        public WeeklyTimer Weekly { get; }

        public MonthlyTimer Monthly { get; }

        public MonthlyDaysTimer MonthlyDays { get; }

        public PeriodTimer Period { get; set; }

        public override string ToString()
        {
            // Returns the mode's name. All eight 3-bit values are defined in TimerMode, so
            // Enum.GetName always finds a name here.
            return Enum.GetName(typeof(TimerMode), Mode);
        }

        public void Parse(string s)
        {
            Parse(s, new ParseOptions());
        }

        public void Parse(string s, ParseOptions options)
        {
            // Expects hex bytes joined by dashes, the format BitConverter.ToString writes; "1E-05"
            // becomes {0x1E, 0x05}. A token that is not a hex byte makes Convert.ToByte throw
            // before Read is called.
            var bytes = s.Split('-').Select(x => Convert.ToByte(x, 16)).ToArray();
            Read(bytes);
        }

        public bool TryParse(string s)
        {
            return TryParse(s, new ParseOptions());
        }

        public bool TryParse(string s, ParseOptions options)
        {
            // Any exception from Parse, including one raised inside Read, is turned into false.
            try
            {
                Parse(s, options);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// BitConverter uses the machine's byte order, which is little-endian on common platforms.
        /// Data must hold at least offset + 2 bytes.
        /// </summary>
        private ushort GetDataAsUshort(byte offset)
        {
            return BitConverter.ToUInt16(Data, offset);
        }

        private void SetDataAsUshort(ushort data, byte offset)
        {
            // Overwrites exactly two bytes of Data in place, starting at offset.
            BitConverter.GetBytes(data).CopyTo(Data, offset);
        }

        /// <summary>
        /// The word at offset 0 holds the year in bits 0-6, the month in bits 7-10 and the day in
        /// bits 11-15, 16 bits in all.
        /// </summary>
        public byte FromYear
        {
            get => BitsOperator.GetByte(GetDataAsUshort(0), 0, 7);
            set => SetDataAsUshort(BitsOperator.SetBits(GetDataAsUshort(0), value, 0, 7), 0);
        }

        public byte FromMonth
        {
            get => BitsOperator.GetByte(GetDataAsUshort(0), 7, 4);
            set => SetDataAsUshort(BitsOperator.SetBits(GetDataAsUshort(0), value, 7, 4), 0);
        }

        public byte FromDay
        {
            get => BitsOperator.GetByte(GetDataAsUshort(0), 11, 5);
            set => SetDataAsUshort(BitsOperator.SetBits(GetDataAsUshort(0), value, 11, 5), 0);
        }

        public ushort FromTime
        {
            // Start time as minutes since midnight, using the whole word at offset 2.
            get => GetDataAsUshort(2);
            set => SetDataAsUshort(value, 2);
        }

        /// <summary>
        /// Holds no data of its own. It reads and writes the parent's word at offset 6, which the
        /// other nested views also map, so setting one changes what the others read.
        /// </summary>
        public class DailyTimer
        {
            private readonly Timer _parent;

            public DailyTimer(Timer parent)
            {
                _parent = parent;
            }

            public ushort DayRepeat
            {
                // Bits 0-9, so the repeat count ranges from 0 to 1023.
                get => BitsOperator.GetUInt16(_parent.GetDataAsUshort(6), 0, 10);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 0, 10), 6);
            }

            public Weekend DayWeekend
            {
                // Bits 10-11; all four Weekend values fit, with NA being 3.
                get => (Weekend)BitsOperator.GetByte(_parent.GetDataAsUshort(6), 10, 2);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), (ushort)value, 10, 2), 6);
            }

            public enum Weekend : byte
            {
                Included = 0,
                Except = 1,
                NextDayAfter = 2,
                NA = 3
            }
        }

        public class WeeklyTimer
        {
            private readonly Timer _parent;

            public WeeklyTimer(Timer parent)
            {
                _parent = parent;
            }

            public ushort WeekRepeat
            {
                // Bits 0-5, so the repeat count ranges from 0 to 63.
                get => BitsOperator.GetUInt16(_parent.GetDataAsUshort(6), 0, 6);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 0, 6), 6);
            }

            public DaysOfWeek WeekDays
            {
                // Bits 6-12 hold one flag per day, with Monday in the lowest of them.
                get => (DaysOfWeek)BitsOperator.GetByte(_parent.GetDataAsUshort(6), 6, 7);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), (ushort)value, 6, 7), 6);
            }
        }

        public class MonthlyTimer
        {
            private readonly Timer _parent;

            public MonthlyTimer(Timer parent)
            {
                _parent = parent;
            }

            public ushort MonthRepeat
            {
                // Bits 0-3, so the repeat count ranges from 0 to 15.
                get => BitsOperator.GetUInt16(_parent.GetDataAsUshort(6), 0, 4);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 0, 4), 6);
            }

            public byte DayInMonth
            {
                // Bits 4-8, so the day ranges from 0 to 31.
                get => BitsOperator.GetByte(_parent.GetDataAsUshort(6), 4, 5);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 4, 5), 6);
            }
        }

        public class MonthlyDaysTimer
        {
            private readonly Timer _parent;

            public MonthlyDaysTimer(Timer parent)
            {
                _parent = parent;
            }

            public ushort MonthRepeat
            {
                get => BitsOperator.GetUInt16(_parent.GetDataAsUshort(6), 0, 4);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 0, 4), 6);
            }

            public byte WeekInMonth
            {
                // Bits 4-6, so values range from 0 to 7. This view does not map bits 7-8.
                get => BitsOperator.GetByte(_parent.GetDataAsUshort(6), 4, 3);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), value, 4, 3), 6);
            }

            public DaysOfWeek WeekDays
            {
                // Bits 9-15, using the same DaysOfWeek flag order as Weekly but placed higher in
                // the word.
                get => (DaysOfWeek)BitsOperator.GetByte(_parent.GetDataAsUshort(6), 9, 7);
                set => _parent.SetDataAsUshort(BitsOperator.SetBits(_parent.GetDataAsUshort(6), (ushort)value, 9, 7), 6);
            }
        }

        public class PeriodTimer
        {
            private readonly Timer _parent;

            public PeriodTimer(Timer parent)
            {
                _parent = parent;
            }

            public ushort MinutesRepeat
            {
                // Uses the whole 16-bit word, 0 to 65535, overlapping the fields of every other
                // view.
                get => _parent.GetDataAsUshort(6);
                set => _parent.SetDataAsUshort(value, 6);
            }
        }

        [Flags]
        public enum DaysOfWeek : byte
        {
            Monday = 1,
            Tuesday = 2,
            Wednesday = 4,
            Thursday = 8,
            Friday = 16,
            Saturday = 32,
            Sunday = 64
        }

        /// <summary>
        /// Stored in 3 bits, which is why the values stop at 7.
        /// </summary>
        public enum TimerMode : byte
        {
            Off = 0,
            Once = 1,
            Daily = 2,
            Weekly = 3,
            Monthly = 4,
            MonthlyDays = 5,
            Period = 6,
            [Obsolete]
            NA = 7
        }
    }
}
