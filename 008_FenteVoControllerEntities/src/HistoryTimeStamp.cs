/*
 * Converts controller history time-stamp bytes to and from a HistoryTimeStamp that holds either
 * engine hours or a real-time clock value, plus an optional record index and pre-mortem flag.
 * Parse builds an instance through the private Load, which picks a decoder by TimeStampType. For
 * RealTimeClock stamps, Load first assembles a TimeStampFormat from the controller type and
 * ConfigFormatTerminal. The static Save mirrors this through the instance Save and the Save*
 * writers, using the same format selection. A buffer of all 0xFF bytes marks a missing value: Load
 * rejects it, and Save emits it for a null stamp or on any exception. CompareTo orders stamps of
 * the same kind and breaks ties by record index with wrap-around.
 */
using System;
using System.Linq;
using FenteVo.Controller.Common;
using FenteVo.Cooperation;
using FenteVo.Controller.Configuration;
using FenteVo.GlobalShared;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Represents a history record time stamp.
    /// </summary>
    public class HistoryTimeStamp : IComparable<HistoryTimeStamp>
    {
        /// <summary>
        /// Values of the low nibble of byte 6 in RealTimeClock stamps that carry the pre-mortem
        /// flag: EventHistory maps to PreMortem false and TimeHistory to true, and any other nibble
        /// makes the load fail.
        /// </summary>
        private const byte EventHistory = 0;
        private const byte TimeHistory = 10;

        /// <summary>
        /// Private, so instances come only from Parse, which fills them through Load.
        /// </summary>
        private HistoryTimeStamp()
        {
            
        }

        /// <summary>
        /// Time interval from engine start.
        /// </summary>
        public TimeSpan? EngineHours { get; private set; }

        /// <summary>
        /// Unique record Id
        /// </summary>
        public ushort? Index { get; private set; }

        /// <summary>
        /// Indicates whether the record has been created within Pre-Mortem interval. Premortem is the interval of max 200ms before power-off or rapid power-drop that is stored in flash. Therefore even the very last recodrs in history can have their time-stamp stored. ([OIGGE-6U3NKD])
        /// </summary>
        public bool PreMortem { get; set; }

        /// <summary>
        /// Real-time clock current value.
        /// </summary>
        public DateTime? RealTimeClock { get; private set; }

        /// <summary>
        /// Parses the time-stamp.
        /// </summary>
        /// <param name="timeStamp">Bytes of the time-stamp to parse.</param>
        /// <param name="configurationVersion">Controller all supported configurations information.</param>
        /// <param name="type">Time-stamp type.</param>
        /// <returns>Parsed time-stamp or null if parsing fails.</returns>
        public static HistoryTimeStamp Parse(byte[] timeStamp, TimeStampType type, ConfigurationVersion configurationVersion)
        {
            var result = new HistoryTimeStamp();
            // Load returns false for malformed or all-0xFF input, which becomes null here; an
            // unsupported type still throws out of Load.
            if (!result.Load(timeStamp, type, configurationVersion)) {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Saves the time-stamp to the array of bytes.
        /// </summary>
        /// <param name="timeStamp">Time-stamp to save.</param>
        /// <param name="dataLength">Length of the time-stamp buffer.</param>
        /// <param name="type">Time-stamp type.</param>
        /// <returns>Saved bytes.</returns>
        /// <param name="configurationVersion">Controller all supported configurations information.</param>
        public static byte[] Save(HistoryTimeStamp timeStamp, int dataLength, TimeStampType type, ConfigurationVersion configurationVersion)
        {
            // A null stamp is written as the invalid-value pattern, dataLength bytes of 0xFF,
            // which Load rejects when reading back.
            if (timeStamp == null) {
                return GetInvalidValueData(dataLength);
            }

            // Any failure while writing yields the 0xFF pattern instead of a partly filled buffer,
            // for example a missing Index where the format needs one, or a null RealTimeClock in a
            // clock format.
            try {
                return timeStamp.Save(dataLength, type, configurationVersion);
            }
            catch {
                return GetInvalidValueData(dataLength);
            }
        }

        /// <summary>
        /// Compares the current time-stamps with another time-stamp.
        /// </summary>
        /// <param name="other">Other time-stamp .</param>
        /// <returns></returns>
        /// <exception cref="System.ArgumentException">Can't compare EngineHours to RealTimeClock</exception>
        public int CompareTo(HistoryTimeStamp other)
        {
            // Engine-hours and clock stamps have no common scale, so mixing the two kinds is
            // rejected rather than ordered.
            if (EngineHours.HasValue != other.EngineHours.HasValue) {
                throw new ArgumentException("Can't compare EngineHours to RealTimeClock");
            }

            var result = EngineHours.HasValue
                ? EngineHours.Value.CompareTo(other.EngineHours.Value)
                : RealTimeClock.Value.CompareTo(other.RealTimeClock.Value);

            // Equal times are tied by record index, which wraps at ushort.MaxValue. When the two
            // indexes are more than 32767 apart the order is reversed: 65535 sorts before 2
            // (difference 65533), while 5 sorts before 9 as usual.
            if (result == 0 && Index != null && other.Index != null) {
                result = Math.Abs(Index.Value - other.Index.Value) > (ushort.MaxValue/2)
                    ? other.Index.Value.CompareTo(Index.Value)
                    : Index.Value.CompareTo(other.Index.Value);
            }

            return result;
        }

        /// <summary>
        /// Indicates whether controller has the record index in time-stamp.
        /// </summary>
        /// <param name="configurationVersion">Controller all supported configurations information.</param>
        /// <param name="timeStampType">Type of the history</param>
        /// <returns>True if the controller has support for record index, false otherwise.</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        internal static bool HasRecordIndex(ConfigurationVersion configurationVersion, TimeStampType timeStampType)
        {
            switch (timeStampType) {
                case TimeStampType.RealTimeClock:
                    // For CTF_4U the index is present from ConfigFormatTerminal 7, and for CTF_2U
                    // from 3. Because && binds before ||, each controller and version pair is
                    // tested as a unit. Load and Save both use this to add the RecordIndex flag.
                    return configurationVersion.ControllerType == ControllerType.CTF_4U &&
                        configurationVersion.ConfigFormatTerminal >= 7 || 
                        configurationVersion.ControllerType == ControllerType.CTF_2U && configurationVersion.ConfigFormatTerminal >= 3;
                case TimeStampType.DefinedByHistoryRecord:
                    return true;
                case TimeStampType.None:
                case TimeStampType.EngineHours:
                case TimeStampType.Miliseconds:
                case TimeStampType.GpsDateTimeTenths:
                case TimeStampType.NotDetermined:
                    return false;
                default:
                    // An enum value outside the listed cases throws instead of defaulting to
                    // false.
                    throw new ArgumentOutOfRangeException("timeStampType");
            }
        }

        /// <summary>
        /// Indicates whether the controller has premortem flag
        /// </summary>
        /// <param name="configurationVersion"></param>
        /// <returns></returns>
        private static bool HasPreMortem(ConfigurationVersion configurationVersion)
        {
            // Only CTF_4U with a ConfigFormatTerminal above zero stores the pre-mortem nibble in
            // byte 6.
            return configurationVersion.ControllerType == ControllerType.CTF_4U
                    && configurationVersion.ConfigFormatTerminal > 0;
        }

        /// <summary>
        /// Indicates whether the premortem flag is part of the time-stamp or it is stored in second byte of record index.
        /// </summary>
        /// <param name="configurationVersion">Controller all supported configurations information.</param>
        /// <returns>True if the premortem flag is part of the timestamp, false if it is included in index second byte.</returns>
        private static bool IsPreMortemFlagPartOfTimeStamp(ConfigurationVersion configurationVersion)
        {
            // True for CTF_4U formats 1 to 6. From format 7 on, HasRecordIndex is true for the
            // same controller, and the flag is no longer read from the time-stamp.
            return HasPreMortem(configurationVersion) && configurationVersion.ConfigFormatTerminal < 7;
        }

        private static byte[] GetInvalidValueData(int dataLength)
        {
            // A zero dataLength gives an empty array.
            return Enumerable.Repeat<byte>(byte.MaxValue, dataLength).ToArray();
        }

        private bool Load(byte[] timeStamp, TimeStampType type, ConfigurationVersion configurationVersion)
        {
            // An all-0xFF buffer is the invalid marker. An empty array also matches here and is
            // rejected.
            if (timeStamp.SequenceEqual(GetInvalidValueData(timeStamp.Length))) {
                return false;
            }

            // keepException separates an unsupported type, whose exception is rethrown to the
            // caller, from decode errors such as a too-short buffer or an unknown pre-mortem
            // nibble, which only make Load return false.
            var keepException = false;
            try {
                switch (type) {
                    // None is decoded with TimeStampFormat.Time, without pre-mortem or index
                    // handling.
                    case TimeStampType.None:
                        var realTimeClockFormat = TimeStampFormat.Time;
                        LoadRealTimeClock(timeStamp, realTimeClockFormat);

                        break;

                    case TimeStampType.RealTimeClock:
                        // For CTF_4U with ConfigFormatTerminal 5, the format gains PreMortem and
                        // PreMortemFlag but no RecordIndex. With 8, it gains PreMortem and
                        // RecordIndex without PreMortemFlag.
                        var historyRecordFormat = TimeStampFormat.RealTimeClock;
                        if (HasPreMortem(configurationVersion)) {
                            historyRecordFormat |= TimeStampFormat.PreMortem;
                        }
                        if (IsPreMortemFlagPartOfTimeStamp(configurationVersion)) {
                            historyRecordFormat |= TimeStampFormat.PreMortemFlag;
                        }
                        if (HasRecordIndex(configurationVersion, TimeStampType.RealTimeClock)) {
                            historyRecordFormat |= TimeStampFormat.RecordIndex;
                        }

                        LoadRealTimeClock(timeStamp, historyRecordFormat);

                        break;

                    case TimeStampType.EngineHours:
                        LoadEngineHours(timeStamp);

                        break;

                    case TimeStampType.DefinedByHistoryRecord:
                        LoadDefinedByHistRecord(timeStamp);

                        break;

                    // Miliseconds, GpsDateTimeTenths, NotDetermined and any other unhandled type
                    // end here.
                    default:
                        keepException = true;
                        throw new Exception();
                }
            }
            catch {
                if (keepException) {
                    throw;
                }

                return false;
            }

            return true;
        }

        private void LoadDefinedByHistRecord(byte[] timeStamp)
        {
            // Bit 7 of byte 6 chooses the kind, so one record layout carries either engine hours
            // or a clock value. The other property is cleared, so CompareTo sees only one kind.
            var isEngineHours = BitsOperator.GetBit(timeStamp[6], 7);
            if (isEngineHours) {
                RealTimeClock = null;
                // The low 24 bits are passed as the hours argument of TimeSpan(hours, minutes,
                // seconds) and the top 8 bits as minutes; for example, a raw value of 0x1E000064
                // gives 100 hours and 30 minutes.
                var engineHours = BitConverter.ToUInt32(timeStamp, 0);
                int days = (int)BitsOperator.GetUInt32(engineHours, 0, 24);
                byte minutes = BitsOperator.GetByte(engineHours, 24, 8);
                EngineHours = new TimeSpan(days, minutes, 0);
            } else {
                EngineHours = null;
                // The low nibble of byte 6 goes to the BCD decoder as extra input alongside the
                // date bytes; bit 7 of the same byte is the kind selector read above.
                RealTimeClock = BinaryCodedDecimal.ToDateTime(timeStamp, BitsOperator.GetByte(timeStamp[6], 0, 4));
            }

            // Bytes 7 and 8 always hold the index here, so a buffer shorter than 9 bytes fails and
            // Load returns false.
            Index = BitConverter.ToUInt16(timeStamp, 7);
        }

        private void LoadEngineHours(byte[] timeStamp)
        {
            RealTimeClock = null;
            // Same layout as the engine-hours branch of LoadDefinedByHistRecord, but with no index
            // or kind bit; only bytes 0 to 3 are read.
            var engineHours = BitConverter.ToUInt32(timeStamp, 0);
            int days = (int)BitsOperator.GetUInt32(engineHours, 0, 24);
            byte minutes = BitsOperator.GetByte(engineHours, 24, 8);
            EngineHours = new TimeSpan(days, minutes, 0);
        }

        private void LoadRealTimeClock(byte[] timeStamp, TimeStampFormat format)
        {
            EngineHours = null;
            // Clock formats with PreMortem split byte 6: the high nibble goes to the BCD decoder,
            // and the low nibble carries EventHistory or TimeHistory when PreMortemFlag is set.
            // Without PreMortem, the stamp is read as BCD with milliseconds. Formats lacking the
            // RealTimeClock flag use the plain BCD decoder.
            if (format.HasFlag(TimeStampFormat.RealTimeClock)) {
                if (format.HasFlag(TimeStampFormat.PreMortem)) {
                    RealTimeClock = BinaryCodedDecimal.ToDateTime(timeStamp, (byte)(timeStamp[6] >> 4));
                    if (format.HasFlag(TimeStampFormat.PreMortemFlag)) {
                        switch (BitsOperator.GetByte(timeStamp[6], 0, 4)) {
                            case EventHistory:
                                PreMortem = false;

                                break;

                            case TimeHistory:
                                PreMortem = true;

                                break;

                            default:
                                // Any other nibble throws, which Load turns into a failed parse.
                                throw new ArgumentOutOfRangeException();
                        }
                    }
                }
                else {
                    RealTimeClock = BinaryCodedDecimal.ToDateTimeWithMilliseconds(timeStamp);
                }
            } else {
                RealTimeClock = BinaryCodedDecimal.ToDateTime(timeStamp);
            }

            if (format.HasFlag(TimeStampFormat.RecordIndex)) {
                // The index sits in the last two bytes of the buffer, so its position follows the
                // buffer length rather than a fixed offset.
                Index = BitConverter.ToUInt16(timeStamp, timeStamp.Length - 2);
            }
        }

        private byte[] Save(int dataLength, TimeStampType type, ConfigurationVersion configurationVersion)
        {
            // A fresh zeroed buffer: bytes that no writer touches stay zero, and a type without a
            // case returns all zeros, whereas Load throws for that type.
            var content = new byte[dataLength];
            switch (type) {
                case TimeStampType.None:
                    var realTimeClockFormat = TimeStampFormat.Time;

                    SaveRealTimeClock(content, realTimeClockFormat);

                    break;

                case TimeStampType.RealTimeClock:
                    // Format selection mirrors Load, so a stamp written for a configuration has
                    // the layout Load expects for it.
                    var historyRecordFormat = TimeStampFormat.RealTimeClock;
                    if (HasPreMortem(configurationVersion)) {
                        historyRecordFormat |= TimeStampFormat.PreMortem;
                    }
                    if (IsPreMortemFlagPartOfTimeStamp(configurationVersion)) {
                        historyRecordFormat |= TimeStampFormat.PreMortemFlag;
                    }
                    if (HasRecordIndex(configurationVersion, TimeStampType.RealTimeClock)) {
                        historyRecordFormat |= TimeStampFormat.RecordIndex;
                    }

                    SaveRealTimeClock(content, historyRecordFormat);

                    break;

                case TimeStampType.EngineHours:
                    SaveEngineHours(content);

                    break;

                case TimeStampType.DefinedByHistoryRecord:
                    SaveDefinedByHistRecord(content);

                    break;
                default:
                    break;
            }

            return content;
        }

        private void SaveDefinedByHistRecord(byte[] timeStamp)
        {
            var isEngineHours = EngineHours.HasValue;
            // Bit 7 of byte 6 is set first. The clock branch later writes only the low nibble,
            // leaving the kind bit in place.
            timeStamp[6] = timeStamp[6].SetBit(isEngineHours, 7);
            if (isEngineHours) {
                // TotalHours is truncated to whole hours in the low 24 bits, and Minutes fills the
                // top byte: 100.5 hours becomes hours 100, minutes 30, matching
                // LoadDefinedByHistRecord.
                Buffer.BlockCopy(
                    BitConverter.GetBytes(0u.SetBits((uint)EngineHours.Value.TotalHours, 0, 24).SetBits((uint)EngineHours.Value.Minutes, 24, 8)), 0, 
                    timeStamp, 0, 4);
            } else {
                byte preMortemIdentificator;
                Buffer.BlockCopy(
                    BinaryCodedDecimal.ToBcd(RealTimeClock.Value, out preMortemIdentificator), 0, 
                    timeStamp, 0, 6);
                timeStamp[6] = timeStamp[6].SetBits(preMortemIdentificator, 0, 4);
            }

            // The index is required for this type. The exception is caught by the static Save,
            // which returns the 0xFF pattern.
            if (Index == null) {
                throw new InvalidOperationException("Missing time-stamp index.");
            }
            Buffer.BlockCopy(BitConverter.GetBytes(Index.Value), 0, timeStamp, 7, 2);
        }

        private void SaveEngineHours(byte[] timeStamp)
        {
            Buffer.BlockCopy(
                BitConverter.GetBytes(0u.SetBits((uint)EngineHours.Value.TotalHours, 0, 24).SetBits((uint)EngineHours.Value.Minutes, 24, 8)), 0, 
                timeStamp, 0, 4);
        }

        private void SaveRealTimeClock(byte[] timeStamp, TimeStampFormat format)
        {
            if (format.HasFlag(TimeStampFormat.RealTimeClock)) {
                if (format.HasFlag(TimeStampFormat.PreMortem)) {
                    byte preMortemIdentificator;
                    // The BCD encoder returns six bytes plus a nibble, which goes into the high
                    // half of byte 6, where LoadRealTimeClock reads it back.
                    Buffer.BlockCopy(BinaryCodedDecimal.ToBcd(RealTimeClock.Value, out preMortemIdentificator), 0, timeStamp, 0, 6);

                    timeStamp[6] = timeStamp[6].SetBits(preMortemIdentificator, 4, 4);
                    if (format.HasFlag(TimeStampFormat.PreMortemFlag)) {
                        // The low nibble stores PreMortem as TimeHistory or EventHistory.
                        timeStamp[6] = timeStamp[6].SetBits(PreMortem ? TimeHistory : EventHistory, 0, 4);
                    }
                } else {
                    // Seven bytes are written, so the milliseconds variant also uses byte 6.
                    Buffer.BlockCopy(BinaryCodedDecimal.ToBcdWithMilliseconds(RealTimeClock.Value), 0, timeStamp, 0, 7);
                }
            } else {
                // The extra nibble from the encoder is not stored in this layout.
                byte notCareBits;
                Buffer.BlockCopy(BinaryCodedDecimal.ToBcd(RealTimeClock.Value, out notCareBits), 0, timeStamp, 0, 6);
            }

            if (!format.HasFlag(TimeStampFormat.RecordIndex)) {
                return;
            }

            // Index.Value throws when Index is null but the format requires it; the static Save
            // then returns the 0xFF pattern. The two bytes go at the end of the buffer, matching
            // LoadRealTimeClock.
            var indexBytes = BitConverter.GetBytes(Index.Value);
            Buffer.BlockCopy(indexBytes, 0, timeStamp, timeStamp.Length - indexBytes.Length, indexBytes.Length);
        }
    }
}
