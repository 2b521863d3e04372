using System.Collections.Generic;
using System.Linq;

namespace FenteVo.Controller.Entities
{
    /// <summary>
    /// Keeps <see cref="HistoryRecord" /> with the unique index to sort them back to original order after parallel download.
    /// </summary>
    internal class IndexedHistoryRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IndexedHistoryRecord" /> class.
        /// </summary>
        /// <param name="record">The history record.</param>
        /// <param name="index">The index of history record.</param>
        private IndexedHistoryRecord(HistoryRecord record, int index)
        {
            Record = record;
            Index = index;
        }

        /// <summary>
        /// Gets the history record.
        /// </summary>
        internal HistoryRecord Record { get; }

        /// <summary>
        /// Gets the position of <see cref="Record" /> in the string of history.
        /// </summary>
        internal int Index { get; }

        /// <summary>
        /// Gets a value indicating whether the record has valid time stamp or not.
        /// </summary>
        internal bool HasTimeStamp => Record.TimeStamp != null;

        /// <summary>
        /// Converts the collection of <see cref="HistoryRecord" /> to collection of <see cref="IndexedHistoryRecord" />.
        /// </summary>
        /// <param name="records">The collection of <see cref="HistoryRecord" />.</param>
        /// <returns>
        /// A collection of <see cref="IndexedHistoryRecord" />.
        /// </returns>
        internal static IEnumerable<IndexedHistoryRecord> ToIndexedRecords(IEnumerable<HistoryRecord> records)
        {
            // The index is the position in the input sequence. It is assigned lazily, each time
            // the result is enumerated.
            return records.Select((record, index) => new IndexedHistoryRecord(record, index));
        }

        /// <summary>
        /// Converts the collection of <see cref="IndexedHistoryRecord" /> to collection of <see cref="HistoryRecord" />.
        /// </summary>
        /// <param name="indexedRecords">The collection of <see cref="IndexedHistoryRecord" />.</param>
        /// <returns>
        /// A collection of <see cref="HistoryRecord" />.
        /// </returns>
        internal static IEnumerable<HistoryRecord> ToNotIndexedRecords(IEnumerable<IndexedHistoryRecord> indexedRecords)
        {
            // Records come out in the order they are given, so callers must sort by Index first to
            // restore the download order.
            return indexedRecords.Select(record => record.Record);
        }
    }
}
