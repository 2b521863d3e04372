/*
 * Reads the controller's ring-buffer history through communication objects and maps chronological
 * positions to the controller's read indices. The constructor reads the capacity, the record count
 * and the read index of the youngest record, and derives the oldest record's read index from them.
 * Records are then fetched by position and cached. Later calls re-read the controller's length and
 * youngest index to detect whether records were overwritten or the history was cleared since
 * construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FenteVo.Controller.Common;
using FenteVo.Controller.Entities;
using FenteVo.GlobalShared;

namespace FenteVo.Communication.ConnectionManager.HistoryLoading
{
    internal partial class ControllerHistoryRecordsProvider
    {
        /// <summary>
        /// Keyed by chronological position (0 = oldest); each position is read from the controller
        /// at most once per provider.
        /// </summary>
        private readonly Dictionary<int, HistoryRecord> _cachedRecords = new Dictionary<int, HistoryRecord>();

        private readonly IComObjectProvider _connection;
        private readonly History _loadedHistory;
        private readonly int _readIndexOfYoungestRecord;
        private readonly int _readIndexOfOldestRecord;
        private readonly CancellationToken _cancellationToken;

        internal int RecordCount { get; }
        internal int MaxRecordsCount { get; }

        internal ControllerHistoryRecordsProvider(IComObjectProvider connection, History loadedHistory, CancellationToken cancellationToken)
        {
            _connection = connection;
            _loadedHistory = loadedHistory;
            _cancellationToken = cancellationToken;
            MaxRecordsCount = ReadUInt16Object(CommunicationObject.MaxHistoryRecords);
            ReadRecordsCountAndOldestIndex(out var count, out _readIndexOfYoungestRecord);
            RecordCount = count;
            // Example: with 100 records and the youngest at read index 41, the oldest is at 42;
            // with no records, the youngest index is reused.
            _readIndexOfOldestRecord = RecordCount > 0 ? (_readIndexOfYoungestRecord + 1) % RecordCount : _readIndexOfYoungestRecord;
        }
        
        private int ReadUInt16Object(CommunicationObject communicationObject)
        {
            // Interprets the first two bytes of the object's data as an unsigned 16-bit value in
            // machine byte order, so results range from 0 to 65535.
            return BitConverter.ToUInt16(_connection.ReadObject(communicationObject), 0);
        }
        
        private void ReadRecordsCountAndOldestIndex(out int count, out int youngestIndex)
        {
            youngestIndex = ReadReadIndexOfYoungestRecord();
            count = ReadUInt16Object(CommunicationObject.HistoryLength);

            // While the buffer is not full, records occupy read indices 0 to count-1, so the
            // youngest is forced to count-1 and the oldest becomes 0; e.g. count 10, capacity 100,
            // reported index 3 becomes 9.
            if (youngestIndex + 1 < count && count < MaxRecordsCount)
            {
                youngestIndex = count - 1;
            }
        }

        private int ReadReadIndexOfYoungestRecord()
        {
            // Reading YoungestHistoryRecord makes the controller initialize ReadIndexInHistory of newest records
            _connection.ReadObject(CommunicationObject.YoungestHistoryRecord);
            return ReadUInt16Object(CommunicationObject.ReadIndexInHistory);
        }
        
        internal IEnumerable<HistoryRecord> GetRecordsFromOldest()
        {
            // Lazy: each record is read from the controller only when the sequence is enumerated.
            return Enumerable.Range(0, RecordCount).Select(GetRecord);
        }

        internal HistoryRecord GetRecord(int index)
        {
            if (!_cachedRecords.ContainsKey(index))
            {
                _cachedRecords.Add(index, ReadRecord(index));
            }

            return _cachedRecords[index];
        }

        /// <summary>
        /// Example: with the oldest at 42 of 100 records, position 63 maps to (63+42)%100 = 5.
        /// </summary>
        private int ToReadIndex(int index) => (index + _readIndexOfOldestRecord) % RecordCount;

        private int ToNormalIndex(int readIndex)
        {
            // The C# remainder keeps the dividend's sign, so negative results are shifted up: read
            // index 5 with the oldest at 42 gives -37, then 63.
            var normalIndex = (readIndex - _readIndexOfOldestRecord) % RecordCount;
            if (normalIndex < 0)
            {
                normalIndex += RecordCount;
            }

            return normalIndex;
        }

        internal bool HaveNewRecordsOverwrittenRecordAtIndex(int indexToCheck)
        {
            // Below capacity the ring has not wrapped, so no record can have been overwritten.
            if (ReadUInt16Object(CommunicationObject.HistoryLength) < MaxRecordsCount)
            {
                return false;
            }

            var readIndexOfYoungestRecord = ReadReadIndexOfYoungestRecord();
            // An overwrite is reported only when the youngest read index moved since construction
            // and now lies at or past the checked position.
            return readIndexOfYoungestRecord != _readIndexOfYoungestRecord &&
                   ToNormalIndex(readIndexOfYoungestRecord) >= indexToCheck;
        }

        internal HistoryRecord[] ReadNewRecords()
        {
            var communicationObjectData = _connection.ReadObject(CommunicationObject.NewHistoryRecords, ControllerError.CanNotRecognizeFile);
            // A null read yields an empty array instead of being parsed.
            if (communicationObjectData == null)
            {
                return new HistoryRecord[0];
            }

            return HistoryLoader.ParseRecordsAndProcessError(_loadedHistory, communicationObjectData).ToArray();
        }

        internal bool WasHistoryCleared(int newRecordCount)
        {
            // Example: 50 known records and 5 new ones with capacity 100 expect at least 55
            // stored; with 98 known and 5 new, the expectation caps at 100.
            var historyLength = ReadUInt16Object(CommunicationObject.HistoryLength);

            // Fewer stored records than the already known ones plus the new ones, capped at the
            // maximum, means the controller history shrank, so it was cleared.
            return Math.Min(RecordCount + newRecordCount, MaxRecordsCount) > historyLength;
        }
    }
}
