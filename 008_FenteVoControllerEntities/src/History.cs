/*
 * Keeps a controller's event history as a list ordered newest first, read from and written to a
 * byte stream of fixed-size records. Each incoming batch is also newest first and is parsed
 * lazily. HistoryOverlapFinder compares it with the loaded list, and only records not already held
 * are put at the front; the list is then cut to 10000 by dropping the oldest. Record sizes depend
 * on the controller type and configuration format, and text-capable types pad the data part so a
 * record is at least 66 bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FenteVo.Controller.Configuration;
using FenteVo.Cooperation;
using FenteVo.Cooperation.IO;
using FenteVo.GlobalShared;
using BinaryReader = FenteVo.Cooperation.IO.BinaryReader;
using BinaryWriter = FenteVo.Cooperation.IO.BinaryWriter;

namespace FenteVo.Controller.Entities
{
    public class History
    {
        /// <summary>
        /// The cap is applied both after appending and when saving.
        /// </summary>
        private const int MaxHistoryRecordsCount = 10000;
       
        public History(IConfigurationTerminal configuration)
        {
            Configuration = configuration;
            Records = new List<HistoryRecord>();
        }
        public bool IsRecordIndexSupported => HistoryTimeStamp.HasRecordIndex(Configuration.ConfigurationVersion, Configuration.HistoryDescription.TimeStampType);
        public IConfigurationTerminal Configuration { get; }
        public IHistoryDescriptionCollection HistoryDescription => Configuration.HistoryDescription;
        public List<HistoryRecord> Records { get; }
        public void Load(byte[] data)
        {
            Load(ParseRecords(data));
        }
        public void Load(IEnumerable<HistoryRecord> records)
        {
            // Clearing first makes every parsed record count as new. Records are parsed only when
            // AppendNewer enumerates them, so a parse failure leaves the list empty.
            Records.Clear();
            AppendNewer(records);
        }
        public void AppendNewer(byte[] data)
        {
            AppendNewer(ParseRecords(data));
        }
        public void AppendNewer(IEnumerable<HistoryRecord> newRecords)
        {
            // GetNewerRecords drops records already loaded before the insertion at index 0. The
            // trim removes from the tail, which holds the oldest records.
            Records.InsertRange(0, GetNewerRecords(newRecords));
            if (Records.Count > MaxHistoryRecordsCount)
            {
                Records.RemoveRange(MaxHistoryRecordsCount, Records.Count - MaxHistoryRecordsCount);
            }
        }
        public IEnumerable<HistoryRecord> ParseRecords(byte[] recordsData)
        {
            // The stream and reader are disposed only when enumeration finishes or is abandoned.
            // Each loop reads one record, and an empty array yields none.
            using (var memoryStream = new MemoryStream(recordsData))
            using (var br = new BinaryReader(memoryStream, true))
            {
                while (memoryStream.Position < memoryStream.Length) 
                {
                    yield return HistoryRecord.Parse( this,br);
                }
            }
        }
        public byte[] Save()
        {
            using (var memoryStream = new MemoryStream())
            using (var bw = new BinaryWriter(memoryStream, true))
            {
                // Writes in list order, newest first, and never more records than the cap.
                foreach (var historyRecord in Records.Take(MaxHistoryRecordsCount).ToArray())
                {
                    historyRecord.Save(bw);
                }
                return  memoryStream.ToArray();
            }
        }
        /// <summary>
        /// For example, an NtPlus record with a 40-byte data description is 12 + max(40, 66 - 12) =
        /// 66 bytes, so 10 records need 660.
        /// </summary>
        public int GetTotalHistoryLength(int recordCount) => recordCount * GetHistoryRecordLength();

        internal int GetHistoryRecordHeaderLength()
        {
            // Types not listed throw ArgumentOutOfRangeException, and so do the record and total
            // length methods that use this one.
            switch (Configuration.ConfigurationVersion.ControllerType)
            {
                case ControllerType.InteliVision8:
                    return Configuration.ConfigurationVersion.ConfigFormatTerminal >=3 ? 12 : 9;
                case ControllerType.InteliVision5:
                    return 9;
                case ControllerType.InteliVision12:
                    return Configuration.ConfigurationVersion.ConfigFormatTerminal >=7 ? 12 : 9;
                case ControllerType.InteliVisionVPlus:
                case ControllerType.InteliVisiorTouch:
                case ControllerType.ReliostarMiniGenset:
                case ControllerType.Cerboamf10:
                    return 8;
                case ControllerType.IgMini:    
                case ControllerType.IgEe:
                case ControllerType.NtStandard:
                case ControllerType.NtVoltageProtect:
                case ControllerType.NtMavn:
                case ControllerType.NtFullParallel:
                case ControllerType.NtPlusMini:
                case ControllerType.NtPlus:
                    return 12;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        
        internal int GetHistoryRecordDataLength()
        {
            var dataLength = HistoryDescription.DataLength;
            if (IsTextRecordSupported())
            {
                // Text records need header plus data to reach 66 bytes, so a 12-byte header raises
                // the data part to at least 54.
                dataLength = Math.Max(dataLength, 66 - GetHistoryRecordHeaderLength());
            }
            return dataLength;
        }

        private IEnumerable<HistoryRecord> GetNewerRecords(IEnumerable<HistoryRecord> newRecords)
        {
            // The batch arrives newest first despite this name. It is reversed for the finder,
            // which wants oldest first. The overlap is the count of oldest records to drop, so
            // Take keeps the newer front part.
            var newRecordsFromOldest = newRecords.ToArray();
            var overlap = new HistoryOverlapFinder(this, newRecordsFromOldest.Reverse()).GetOverlapSize();
            return newRecordsFromOldest.Take(newRecordsFromOldest.Length - overlap);
        }

        private int GetHistoryRecordLength() => GetHistoryRecordHeaderLength() + GetHistoryRecordDataLength();

        private bool IsTextRecordSupported()
        {
            switch (Configuration.ConfigurationVersion.ControllerType)
            {
                case ControllerType.InteliVision12:
                case ControllerType.IgMini:
                case ControllerType.IgEe:
                case ControllerType.NtStandard:
                case ControllerType.NtVoltageProtect:
                case ControllerType.NtMavn:
                case ControllerType.NtFullParallel:
                case ControllerType.NtPlusMini:
                case ControllerType.NtPlus:
                    return true;
                default:
                    return false;
            }
        }
    }
}
