/*
 * Finds how many of the oldest records in a new batch are already present in the loaded history,
 * so that they can be skipped. It locates the oldest timestamped new record among the loaded
 * records and takes the size implied by the oldest such match. Unless the history supports record
 * indexes, it confirms that size by comparing the whole overlapping run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Entities
{
    public class HistoryOverlapFinder
    {
        private readonly IndexedHistoryRecord[] _loadedRecordsFromNewest;
        private readonly IEnumerable<IndexedHistoryRecord> _newRecordsFromOldest;
        private readonly bool _areRecordsUnique;

        public HistoryOverlapFinder(History loadedHistory, IEnumerable<HistoryRecord> newRecordsFromOldest)
        {
            _loadedRecordsFromNewest = IndexedHistoryRecord.ToIndexedRecords(loadedHistory.Records).ToArray();
            _newRecordsFromOldest = IndexedHistoryRecord.ToIndexedRecords(newRecordsFromOldest);
            // With record indexes, one matching record decides the overlap without comparing its
            // neighbours.
            _areRecordsUnique = loadedHistory.IsRecordIndexSupported;
        }

        public int GetOverlapSize()
        {
            var oldestNewRecordWithTimeStamp = _newRecordsFromOldest.FirstOrDefault(record => record.HasTimeStamp);
            if (oldestNewRecordWithTimeStamp == null)
            {
                // With no timestamped new record nothing can be matched, so the whole batch counts
                // as new.
                return 0;
            }
            return GetBiggestOverlapSize(oldestNewRecordWithTimeStamp);
        }

        private int GetBiggestOverlapSize(IndexedHistoryRecord oldestNewRecordWithTimeStamp)
        {
            var skippedRecordsWithoutTimeStamp = oldestNewRecordWithTimeStamp.Index;
            // Loaded records run newest first, so LastOrDefault picks the oldest valid match,
            // which gives the largest overlap; no match yields 0.
            return _loadedRecordsFromNewest.
                Where(record => record.Record.Equals(oldestNewRecordWithTimeStamp.Record)).
                Select(correspondingLoadedRecord => GetOverlapSize(correspondingLoadedRecord.Index, skippedRecordsWithoutTimeStamp)).
                LastOrDefault(size => size > 0);
        }

        private int GetOverlapSize(int correspondingLoadedRecordIndex, int skippedRecordsWithoutTimeStamp)
        {
            // Example: loaded E, D, C and new D, E, F, G, with D timestamped at index 0. D is
            // loaded index 1, so the overlap is 1 + 0 + 1 = 2, and the check compares E, D with E,
            // D.
            var overlap = correspondingLoadedRecordIndex + skippedRecordsWithoutTimeStamp + 1;
            if (_areRecordsUnique || DoAllRecordsInOverlapMatch(overlap))
            {
                return overlap;
            }
            return 0;
        }

        private bool DoAllRecordsInOverlapMatch(int expectedOverlapSize)
        {
            var overlapFromNewestLoadedRecord = _loadedRecordsFromNewest.Take(expectedOverlapSize);
            var overlapFromOldestNewRecord = _newRecordsFromOldest.Take(expectedOverlapSize).Reverse();
            return IndexedHistoryRecord.ToNotIndexedRecords(overlapFromNewestLoadedRecord).SequenceEqual(
                IndexedHistoryRecord.ToNotIndexedRecords(overlapFromOldestNewRecord));
        }
    }
}
