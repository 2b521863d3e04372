/*
 * Parses a controller's alarm list byte image into AlarmListRecord objects and writes it back in
 * the same layout. Load reads format flags from the data and, for extended lists, first reads the
 * 10-byte trailer (packed protection levels plus three counters). It then parses records up to the
 * trailer. Save writes the records, pads them to the standard size and re-appends that trailer.
 * ECU diagnostic codes are a separate raw list: LoadDiagnosticCodes infers their format from the
 * data length and stores it, and SaveDiagnosticCodes reuses that stored format. The count
 * properties use the trailer counters when they are available and otherwise count the records.
 */
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.Controller.Common;
using FenteVo.Controller.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Entities
{
    public class AlarmList
    {
        #region Members

        /// <summary>
        /// Trailer counters read by Load and written back unchanged by Save; adding or removing
        /// records does not update them.
        /// </summary>
        private ushort _activeRecordsCount;
        private ushort _notConfirmedRecordsCount;
        private ushort _recordsCount;
        /// <summary>
        /// Assigned whenever DiagnosticCodes receives a new list, so SaveDiagnosticCodes can read
        /// its Value once DiagnosticCodes is non-null.
        /// </summary>
        private EcuAlarmListFormat? _ecuAlarmListFormat;

        #endregion

        #region Constructors

        public AlarmList(IConfigurationTerminal configuration)
        {
            Configuration = configuration;
            Records = new List<AlarmListRecord>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// With trailer counters this returns the stored value, otherwise it counts records flagged
        /// active.
        /// </summary>
        public int ActiveRecordsCount
        {
            get
            {
                if (!HasCounter)
                    return Records.Count(record => record.IsActive);

                return _activeRecordsCount;
            }
        }

        public IConfigurationTerminal Configuration { get; private set; }

        public List<AlarmListRecord> DiagnosticCodes { get; private set; }

        /// <summary>
        /// Gets a value indicating whether alarm list format is extended.
        /// Extended alarm list has standard trailer with record counters.
        /// </summary>
        public bool IsExtendedAlarmList { get; private set; }

        /// <summary>
        /// Gets a value indicating whether alarm list has unified format.
        /// Alarm list can have unified or non-unified format.
        /// </summary>
        public bool IsUnifiedAlarmList { get; private set; }

        /// <summary>
        /// Same fallback as ActiveRecordsCount, but counting records that are not confirmed.
        /// </summary>
        public int NotConfirmedRecordsCount
        {
            get
            {
                if (!HasCounter)
                    return Records.Count(record => !record.IsConfirmed);

                return _notConfirmedRecordsCount;
            }
        }

        public List<AlarmListRecord> Records { get; private set; }

        public int RecordsCount
        {
            get
            {
                if (!HasCounter)
                    return Records.Count;

                return _recordsCount;
            }
        }

        /// <summary>
        /// An extended list whose stored record count is zero still falls back to counting, so a
        /// trailer of all zeros gives Records.Count rather than 0.
        /// </summary>
        private bool HasCounter => IsExtendedAlarmList && _recordsCount > 0;

        #endregion

        #region Methods

        /// <summary>
        /// Loads the specified data.
        /// </summary>
        public void Load(byte[] data)
        {
            // On null or incompatible data only Records is cleared; the format flags and trailer
            // counters keep the values from the previous load.
            if (data == null || !AlarmListHelper.IsAlarmListCompatibleWithController(data, Configuration.ConfigurationVersion.ControllerType))
            {
                Records.Clear();
                return;
            }

            try
            {
                Records.Clear();
                IsExtendedAlarmList = AlarmListHelper.IsExtended(data);
                // Any type other than Standard counts as unified.
                IsUnifiedAlarmList = AlarmListHelper.GetStandardAlarmListType(data) != AlarmListType.Standard;

                using (var stream = new MemoryStream(data))
                using (var operators = new BinaryReader(stream, true))
                {
                    if (IsExtendedAlarmList)
                    {
                        // The trailer is the last 10 bytes: a 4-byte packed protection word
                        // followed by three 2-byte counters. RestorePosition returns the reader to
                        // offset 0 so that the records can be parsed.
                        operators.SaveAndSetPosition(stream.Length - 10);
                        var protectionLevel = operators.ReadUInt32();

                        _recordsCount = operators.ReadUInt16();
                        _activeRecordsCount = operators.ReadUInt16();
                        _notConfirmedRecordsCount = operators.ReadUInt16();

                        operators.RestorePosition();

                        int protectionIndex = 0;
                        // Stops before the trailer so that its bytes are not parsed as records.
                        while (stream.Position < stream.Length - 10)
                        {
                            var record = new AlarmListRecord(this);
                            // Each record takes 2 bits of the protection word at bit offset 2 ×
                            // index, so the third record (index 2) reads bits 4–5.
                            record.Load(operators, BitsOperator.GetByte(protectionLevel, 2 * protectionIndex++, 2));
                            // The first unused record ends parsing, and any bytes after it are
                            // ignored; the records already added remain.
                            if (!record.IsUsed)
                                return;

                            Records.Add(record);
                        }
                    }
                    else
                        while (stream.Position < stream.Length)
                        {
                            var record = new AlarmListRecord(this);
                            record.Load(operators);
                            if (!record.IsUsed)
                                return;

                            Records.Add(record);
                        }
                }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Loads the diagnostic codes.
        /// Method expects row data of ECU Alarm List stored in ECU, not ECU Alarm List present
        /// in .cfg file. Row data consist of records without header and delimiters.
        /// </summary>
        public void LoadDiagnosticCodes(byte[] data)
        {
            // Empty input makes DiagnosticCodes null, which SaveDiagnosticCodes then turns into a
            // null result.
            if (data == null || data.Length == 0)
            {
                DiagnosticCodes = null;
                return;
            }
            DiagnosticCodes = new List<AlarmListRecord>();

            // The record format depends only on the byte length of the data.
            var format = CommunicationObjectSize.GetEcuAlarmListFormat(data.Length);
            _ecuAlarmListFormat = format;

            try
            {
                using (var stream = new MemoryStream(data))
                using (var operators = new BinaryReader(stream, true))
                    while (stream.Position < stream.Length)
                    {
                        // Records are read back to back until the end of the stream, and each one
                        // is kept without an IsUsed check.
                        var record = new AlarmListRecord(this);
                        record.LoadDiagnosticCode(operators, format);
                        DiagnosticCodes.Add(record);
                    }
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Saves this instance into byte array.
        /// </summary>
        public byte[] Save(bool isDefaultArchive = false)
        {
            // The target image size comes from the controller type and the terminal configuration
            // format.
            var alarmListSize = AlarmListHelper.GetStandardAlarmListSize(Configuration.ConfigurationVersion.ControllerType, Configuration.ConfigurationVersion.ConfigFormatTerminal);

            // With no records, a default archive gets the empty list for the Standard type;
            // otherwise it gets an empty image of alarmListSize.
            if (!Records.Any())
                return isDefaultArchive 
                    ? AlarmListHelper.GetStandardEmptyAlarmList(AlarmListType.Standard)
                    : AlarmListHelper.GetStandardEmptyAlarmList(alarmListSize);

            using (var stream = new MemoryStream())
            using (var operators = new BinaryWriter(stream, true))
            {
                uint packedProtectionLevelAll = 0;
                int protectionIndex = 0;

                foreach (var record in Records)
                {
                    record.Save(operators);

                    // Mirrors Load by placing each record's protection level into 2 bits at offset
                    // 2 × index. For example, level 3 on record index 1 sets bits 2–3, which gives
                    // 12.
                    packedProtectionLevelAll = BitsOperator.SetBits(packedProtectionLevelAll, (uint)record.ProtectionLevel, 2 * protectionIndex++, 2);
                }

                // Only pads; if the records already exceed alarmListSize, nothing is trimmed.
                if (operators.Position < alarmListSize)
                {
                    var padding = AlarmListHelper.GetAlarmListPaddingValue(Configuration.ConfigurationVersion.ControllerType);
                    operators.Write(Enumerable.Repeat(padding, (int)(alarmListSize - operators.Position)));
                }

                // Written after the padding, so the trailer ends up in the last 10 bytes where
                // Load expects it.
                if (IsExtendedAlarmList)
                {
                    operators.Write(packedProtectionLevelAll);
                    operators.Write(_recordsCount);
                    operators.Write(_activeRecordsCount);
                    operators.Write(_notConfirmedRecordsCount);
                }

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Saves the diagnostic codes.
        /// Methods saves row data of ECU Alarm List stored in ECU, not ECU Alarm List present
        /// in .cfg file. Row data consist of records without header and delimiters.
        /// If <see cref="DiagnosticCodes"/> is null or empty returns null.
        /// </summary>
        public byte[] SaveDiagnosticCodes()
        {
            if (DiagnosticCodes == null || !DiagnosticCodes.Any())
                return null;

            using (var stream = new MemoryStream())
            using (var operators = new BinaryWriter(stream, true))
            {
                foreach (var record in DiagnosticCodes)
                    record.SaveDiagnosticCode(operators, _ecuAlarmListFormat.Value);

                // Zero bytes fill the output up to the size defined for the stored format.
                var alarmListSize = CommunicationObjectSize.GetEcuAlarmListSize(_ecuAlarmListFormat.Value);
                if (operators.Position < alarmListSize)
                    operators.Write(Enumerable.Repeat((byte)0, (int)(alarmListSize - operators.Position)));

                return stream.ToArray();
            }
        }

        #endregion
    }
}
